-- Recipients' certificates: address to Base64 of the DER certificate (read by the select setting).
CREATE TABLE IF NOT EXISTS zertifikate (
	adresse varchar(254) PRIMARY KEY,
	zertifikat text NOT NULL
);
