-- Stand-in for the web product's database (MariaDB/MySQL syntax): only the two tables that
-- ServerSettingsTool's Database class reads and writes.
CREATE TABLE `__EFMigrationsHistory` (
    `MigrationId` varchar(150) NOT NULL,
    `ProductVersion` varchar(32) NOT NULL,
    PRIMARY KEY (`MigrationId`)
);

CREATE TABLE `PublishedClientVersion` (
    `Id` char(36) NOT NULL,
    `Type` int NOT NULL,
    `Version` longtext NULL,
    `Url` longtext NULL,
    PRIMARY KEY (`Id`)
);
