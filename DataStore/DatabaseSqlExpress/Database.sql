/* Version: 1.0.0 */
CREATE TABLE [dbo].[Cards] (
    [Id] INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ScanDate] DATETIME NOT NULL DEFAULT GETDATE(),
    [Number] NVARCHAR(50) NOT NULL,
    [JurisdictionCode] NVARCHAR(50) NOT NULL,
    [Card] NVARCHAR(MAX) NOT NULL
)
GO
CREATE INDEX [IX_Cards_Number_JurisdictionCode] ON [dbo].[Cards] ([Number], [JurisdictionCode])
GO
