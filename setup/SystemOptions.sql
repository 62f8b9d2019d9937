-- Key/value store read and written by QuavoNia.Core KeyValueFunctions (KeyValuesTableName = "SystemOptions").
-- Not part of the EF model: apply it to the service's database, e.g.
--   sqlcmd -S 127.0.0.1,14330 -U sa -P x -d ReportService -i setup/SystemOptions.sql
IF NOT EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'SystemOptions')
    CREATE TABLE dbo.SystemOptions (
        KeyName  nvarchar(450) NOT NULL PRIMARY KEY,
        KeyValue nvarchar(max) NULL
    );
GO
