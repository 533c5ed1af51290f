-- Sample database for the SQL Server stand-in (stubs/SqlServer/sqlserver.py --seed), run through its
-- T-SQL front door; tests and the README use catalog [Sample].
IF DB_ID(N'Sample') IS NOT NULL DROP DATABASE [Sample];
GO
CREATE DATABASE [Sample];
GO
USE [Sample];
GO
CREATE SCHEMA [Sales];
GO
CREATE TABLE [dbo].[Customer] (
    [CustomerID] int IDENTITY(1,1) NOT NULL,
    [Name] nvarchar(100) NOT NULL,
    [Email] varchar(255) NULL,
    [Notes] nvarchar(max) NULL,
    [Created] datetime NULL CONSTRAINT [DF_Customer_Created] DEFAULT (getdate()),
    CONSTRAINT [PK_Customer] PRIMARY KEY CLUSTERED ([CustomerID] ASC)
);
CREATE TABLE [Sales].[Order] (
    [OrderID] int IDENTITY(1,1) NOT NULL,
    [CustomerID] int NOT NULL,
    [Total] decimal(18,2) NOT NULL DEFAULT ((0)),
    [Shipped] bit NULL,
    CONSTRAINT [PK_Order] PRIMARY KEY ([OrderID]),
    CONSTRAINT [FK_Order_Customer] FOREIGN KEY ([CustomerID]) REFERENCES [dbo].[Customer] ([CustomerID])
);
CREATE INDEX [IX_Order_CustomerID] ON [Sales].[Order] ([CustomerID]);
GO
CREATE VIEW [dbo].[CustomerOrders] AS
SELECT c.[Name], o.[OrderID], o.[Total] FROM [dbo].[Customer] AS c INNER JOIN [Sales].[Order] AS o ON o.[CustomerID] = c.[CustomerID];
GO
CREATE PROCEDURE [dbo].[GetCustomerOrders] @CustomerID int
AS
BEGIN
    SET NOCOUNT ON;
    SELECT o.[OrderID], o.[Total], c.[Name] FROM [Sales].[Order] AS o JOIN [dbo].[Customer] AS c ON c.[CustomerID] = o.[CustomerID]
    WHERE o.[CustomerID] = @CustomerID;
END
GO
CREATE PROCEDURE [dbo].[SetOrderHash] @Amount decimal(10,0), @Hash binary(16)
AS
SELECT @Amount AS [Amount], @Hash AS [Hash];
GO
INSERT INTO [dbo].[Customer] ([Name], [Email]) VALUES (N'Alice', 'alice@example.org');
INSERT INTO [dbo].[Customer] ([Name], [Email]) VALUES (N'Bob', NULL);
INSERT INTO [Sales].[Order] ([CustomerID], [Total], [Shipped]) VALUES (1, 12.50, 1);
INSERT INTO [Sales].[Order] ([CustomerID], [Total]) VALUES (1, 99.99);
EXEC sys.sp_addextendedproperty @name = N'MS_Description', @value = N'People who order', @level0type = N'SCHEMA', @level0name = N'dbo', @level1type = N'TABLE', @level1name = N'Customer';
EXEC sys.sp_addextendedproperty @name = N'MS_Description', @value = N'Display name', @level0type = N'SCHEMA', @level0name = N'dbo', @level1type = N'TABLE', @level1name = N'Customer', @level2type = N'COLUMN', @level2name = N'Name';
EXEC sys.sp_addextendedproperty N'MS_Description', N'An order of a customer', N'SCHEMA', N'Sales', N'TABLE', N'Order';
GO
