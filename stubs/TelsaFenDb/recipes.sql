-- Stands in for the recipe tables of the TelsaFen back-office database (`caspos`), an outside schema.
-- Tables as the Dommel stand-in maps Minoza.Scale.Core's Minoza.Scale.Data recipe models: table = class name, key `Id`
-- auto-increment, enums as their number, list properties (Recipe.RecipeSteps, RecipeProduction.Steps) no columns.
-- StepType: 0 Weight/Weigh, 1 Percentage/ReWeigh, 2 Time/Timer/Wait, 3 Manual.
-- RecipeUnit: 0 Kilogram, 1 Gram, 2 Milligram, 3 Percent, 4 Hour, 5 Minute.
-- Run inside the database TELSAFEN_DB names, e.g.:  mariadb -h127.0.0.1 -P3307 -uroot caspos < stubs/TelsaFenDb/recipes.sql

CREATE TABLE IF NOT EXISTS `Recipe` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `Name` VARCHAR(200) NOT NULL,
  `LabelId` INT NULL
);

CREATE TABLE IF NOT EXISTS `RecipeStep` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `RecipeId` INT NOT NULL,
  `StepOrder` INT NOT NULL,
  `Name` VARCHAR(200) NOT NULL,
  `Description` TEXT NULL,
  `StepType` INT NOT NULL,
  `Unit` INT NOT NULL,
  `Quantity` DECIMAL(18,4) NOT NULL,
  `Temperature` DECIMAL(9,2) NULL,
  `Tolerance` DECIMAL(9,2) NULL,
  KEY `IX_RecipeStep_RecipeId` (`RecipeId`)
);

CREATE TABLE IF NOT EXISTS `RecipeProduction` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `RecipeId` INT NULL,
  `Name` VARCHAR(200) NOT NULL,
  `BatchNumber` VARCHAR(20) NOT NULL,
  `TotalWeight` DECIMAL(18,4) NOT NULL,
  `DateCreated` DATETIME NOT NULL,
  `DateFinished` DATETIME NULL,
  `ActiveStep` INT NULL
);

CREATE TABLE IF NOT EXISTS `RecipeProductionStep` (
  `Id` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `RecipeProductionId` INT NOT NULL,
  `RecipeStepId` INT NOT NULL,
  `StepOrder` INT NOT NULL,
  `DateCreated` DATETIME NOT NULL,
  `Name` VARCHAR(200) NOT NULL,
  `Description` TEXT NULL,
  `Type` INT NOT NULL,
  `Unit` INT NOT NULL,
  `Quantity` DECIMAL(18,4) NOT NULL,
  `RecipeQuantity` DECIMAL(18,4) NOT NULL DEFAULT 0,
  `Temperature` DECIMAL(9,2) NULL,
  `Tolerance` DECIMAL(9,2) NULL,
  `Time` TIME NOT NULL DEFAULT '00:00:00',
  `StartTime` DATETIME NULL,
  `DateCompleted` DATETIME NULL,
  KEY `IX_RecipeProductionStep_RecipeProductionId` (`RecipeProductionId`)
);

-- A few recipes: weigh steps (kg, gram, percent), a timed step and manual steps.
INSERT INTO `Recipe` (`Id`, `Name`, `LabelId`) VALUES
  (1, 'Gehaktballen', NULL),
  (2, 'Gemarineerde kipdijen', NULL);

INSERT INTO `RecipeStep` (`RecipeId`, `StepOrder`, `Name`, `Description`, `StepType`, `Unit`, `Quantity`, `Temperature`, `Tolerance`) VALUES
  (1, 1, 'Rundergehakt', 'Weeg het gehakt af in de mengbak', 0, 0, 4.0000, NULL, 2.00),
  (1, 2, 'Paneermeel', 'Voeg het paneermeel toe', 0, 1, 400.0000, NULL, 5.00),
  (1, 3, 'Kruiden', 'Gehaktkruiden, percentage van de batch', 1, 3, 1.5000, NULL, 10.00),
  (1, 4, 'Mengen', 'Meng alles goed door', 3, 0, 0.0000, NULL, NULL),
  (1, 5, 'Laten rusten', 'Laat het mengsel rusten in de koeling', 2, 5, 1.0000, 4.00, NULL),
  (1, 6, 'Draaien', 'Draai ballen van 100 gram', 3, 0, 0.0000, NULL, NULL),
  (2, 1, 'Kipdijen', 'Weeg de kipdijen af', 0, 0, 2.0000, NULL, 3.00),
  (2, 2, 'Marinade', 'Voeg de marinade toe', 0, 1, 150.0000, NULL, 5.00),
  (2, 3, 'Marineren', 'Laat marineren in de koeling', 2, 4, 2.0000, 4.00, NULL);
