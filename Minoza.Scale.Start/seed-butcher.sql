-- A little data to try the butcher screens on a fresh butcher database (made by `--create-butcher-db`):
-- suppliers, an open delivery with lines, animal types, breeds, farmers, products with PLU and shelf life,
-- product groups per animal type, a cut relation, customers and the shop's EG number.
-- Apply once:  mariadb -h127.0.0.1 -P3307 -uroot slagerij < Minoza.Scale.Start/seed-butcher.sql

UPDATE `bedrijfsgegevens` SET `EgNummer` = 'NL 1234 EG' WHERE `Id` = 1;

INSERT INTO `leveranciers` (`Id`, `Naam`, `Plaats`, `IsActive`, `EgNumber`) VALUES
  (1, 'Vion Boxtel', 'Boxtel', 1, 'NL 281 EG'),
  (2, 'Westfort', 'IJsselstein', 1, 'NL 74 EG');

INSERT INTO `dierSoorten` (`Id`, `Naam`) VALUES (1, 'Rund'), (2, 'Varken'), (3, 'Lam'), (4, 'Kip');
INSERT INTO `rassen` (`Id`, `Naam`) VALUES (1, 'Blonde d''Aquitaine'), (2, 'Texelaar');
INSERT INTO `boeren` (`Id`, `Naam`, `Plaats`, `ExternalId`) VALUES (1, 'Jansen', 'Lochem', 17), (2, 'De Vries', 'Dalfsen', 23);

-- GetAllBatchInfo shows per animal type the products of group 1 (rund), 2 (varken), 3 (lam), 7 (kip).
INSERT INTO `productgroepen` (`Id`, `Naam`) VALUES (1, 'Rundvlees'), (2, 'Varkensvlees'), (3, 'Lamsvlees'), (7, 'Gevogelte');

INSERT INTO `producten` (`Id`, `Naam`, `ProductieNaam`, `InWeegsysteem`, `ConsumentPrijs`, `HorecaPrijs`, `OpWebsite`, `OpHorecaSite`,
    `GebruikProductGroepInfo`, `Ingredienten`, `Houdbaarheid`, `UseForSaleScale`, `StoreWorldNumber`, `StandaardEenheidId`, `BtwId`, `GrootboekId`) VALUES
  (1, 'Runderhaas', 'Runderhaas', 1, 54.95, 42.50, 0, 0, 0, 'rundvlees', 5, 0, 1101, 2, 1, 1),
  (2, 'Entrecote', 'Entrecote', 1, 39.95, 31.00, 0, 0, 0, 'rundvlees', 5, 0, 1102, 2, 1, 1),
  (3, 'Rundergehakt', 'Rundergehakt', 1, 12.95, 9.50, 0, 0, 0, 'rundvlees, zout', 2, 0, 1103, 2, 1, 1),
  (4, 'Tournedos', 'Tournedos', 1, 64.95, 49.00, 0, 0, 0, 'rundvlees', 3, 0, 1104, 2, 1, 1),
  (5, 'Varkenshaas', 'Varkenshaas', 1, 21.95, 16.50, 0, 0, 0, 'varkensvlees', 4, 0, 2101, 2, 1, 1),
  (6, 'Varkensfilet', 'Varkensfilet', 1, 14.95, 11.00, 0, 0, 0, 'varkensvlees', 4, 0, 2102, 2, 1, 1),
  (7, 'Lamsbout', 'Lamsbout', 1, 29.95, 23.00, 0, 0, 0, 'lamsvlees', 6, 0, 3101, 2, 1, 1),
  (8, 'Lamskotelet', 'Lamskotelet', 1, 34.95, 27.00, 0, 0, 0, 'lamsvlees', 4, 0, 3102, 2, 1, 1),
  (9, 'Kipfilet', 'Kipfilet', 1, 15.95, 12.00, 0, 0, 0, 'kipfilet', 3, 0, 7101, 2, 1, 1);

INSERT INTO `ProductgroepProduct` (`ProductId`, `ProductgroepId`) VALUES
  (1, 1), (2, 1), (3, 1), (4, 1), (5, 2), (6, 2), (7, 3), (8, 3), (9, 7);

-- Secundair: a Runderhaas piece is cut into Tournedos (and Rundergehakt); a Varkenshaas into Varkensfilet.
INSERT INTO `ProductRelations` (`ParentProductId`, `ChildProductId`) VALUES (1, 4), (1, 3), (5, 6);

-- A supplier batch (varken, Vion) and an own slaughter batch (rund, farmer Jansen) with one animal.
INSERT INTO `batch` (`Id`, `Datum`, `IsClosed`, `ExternBatchNummer`, `LandGeboren`, `LandGemest`, `LandGeslacht`,
    `EgNummerSlachthuis`, `EgNummerUitsnijderij`, `LandUitgebeend`, `RasId`, `DierSoortId`, `LeveracierId`) VALUES
  (1, CURDATE() - INTERVAL 2 DAY, 0, 'VB-2411', 'NL', 'NL', 'NL', 'NL 281 EG', 'NL 281 EG', 'NL', NULL, 2, 1),
  (2, CURDATE(), 0, NULL, 'NL', 'NL', 'NL', '9425', NULL, NULL, 1, 1, NULL);
INSERT INTO `BatchBoer` (`BatchId`, `BoerId`) VALUES (2, 1);
INSERT INTO `dieren` (`Type`, `Nummer`, `GewichtKoud`, `GewichtWarm`, `DierNummer`, `BatchId`, `BoerId`) VALUES
  (0, 1, 0, 315420, 'NL 123456789', 2, 1);

-- An open delivery: a line with product, a line whose supplier PLU is not yet learned, a line without batch.
INSERT INTO `leveringen` (`Id`, `LeverancierId`, `PakbonNummer`, `Datum`, `AangemaaktOp`, `IsOntvangen`) VALUES
  (1, 1, 'VB-88120', CURDATE(), NOW(), 0);
INSERT INTO `leveringRegels` (`LeveringId`, `LeverancierPlu`, `Omschrijving`, `Aantal`, `NettoGewicht`, `PartijNummer`, `BatchId`, `ProductId`) VALUES
  (1, 'V-118', 'Varkenshaas vacuüm', 6, 4.8, 'VB-2411', 1, 5),
  (1, 'V-207', 'Varkensfilet zonder kop', 4, 10.5, 'VB-2411', 1, NULL),
  (1, 'V-330', 'Varkensschouder', 2, 12.0, 'VB-2412', NULL, NULL);

INSERT INTO `klanten` (`Id`, `Bedrijfsnaam`, `Naam`, `Adres`, `Postcode`, `Plaats`, `DebiteurNummer`, `IsParticulier`, `IsIncassoKlant`,
    `SendInvoiceDigital`, `SendPackingSlipDigital`, `SendOrderConfirmation`, `UseCorrespondentieAdresForInvoice`, `AddPaymentLinkToMailTemplate`) VALUES
  (1, 'Restaurant De Linde', 'De Linde', 'Dorpsstraat 4', '7241 AB', 'Lochem', 1001, 0, 0, 0, 0, 0, 0, 0),
  (2, 'Hotel Oost', 'Oost', 'Stationsweg 12', '8011 CZ', 'Zwolle', 1002, 0, 0, 0, 0, 0, 0, 0);
