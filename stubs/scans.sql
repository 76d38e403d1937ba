-- The scanner database's Scans table, as the plug-in reads it.
CREATE TABLE Scans (
	Session INTEGER PRIMARY KEY,
	ScanTarget TEXT,
	Profile TEXT,
	CreatedOn DATETIME,
	ScansEnded INTEGER
);
