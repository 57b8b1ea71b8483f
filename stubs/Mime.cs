// Replacement of the MIME library that Crypto.cs calls; the work is handed on to MimeKit.
using System.IO;
using System.Text;
using MimeKit;

namespace MIME
{
	public class MimeMessage
	{
		private readonly Multipart _multipart = new Multipart();

		public void SetParameter(string field, string attribute, string value)
		{
			var header = _multipart.Headers[field];
			_multipart.Headers[field] = (string.IsNullOrEmpty(header) ? "" : header + "; ") + attribute + "=" + value;
		}

		public void Setversion()
		{
			_multipart.Headers[HeaderId.MimeVersion] = "1.0";
		}

		public void SetContentType(string value)
		{
			_multipart.ContentType.MediaSubtype = ContentType.Parse(value).MediaSubtype;
		}

		public void SetBoundary(string value)
		{
			_multipart.Boundary = value;
		}

		public MimeBodyPart CreatePart()
		{
			var part = new MimeBodyPart();
			_multipart.Add(part.Part);
			return part;
		}

		public void StoreBody(StringBuilder sb)
		{
			using (var stream = new MemoryStream())
			{
				_multipart.WriteTo(stream);
				sb.Append(Encoding.ASCII.GetString(stream.ToArray()));
			}
		}
	}

	public class MimeBodyPart
	{
		internal readonly MimePart Part = new MimePart("application", "octet-stream");

		public void ReadFromFile(string path)
		{
			Part.Content = new MimeContent(new MemoryStream(File.ReadAllBytes(path)));
			Part.ContentTransferEncoding = ContentEncoding.Base64;
		}

		public void SetDisposition(string value, string parameter)
		{
			Part.ContentDisposition = ContentDisposition.Parse(value);
		}
	}
}
