-- Seed of the SQL Server stand-in, for runs and tests. Desktop sign-in: admin@demo.local with
-- password Demo1234! (the other accounts share it). Fichador PINs: legajo 1001 -> 1234,
-- 1002 -> 5678 (PIN punch not allowed at branch 1), 1004 -> 1111 (must change),
-- 1005 -> 2222 (expired); 1006 has no PIN yet.
INSERT INTO DONEEmpresas VALUES (1, 'Empresa Demo', 'DEMO', 1, 'es', 30);
INSERT INTO DONEEmpresas VALUES (2, 'Otra Empresa', 'OTRA', 1, 'es', 0);
INSERT INTO DONEEmpresas VALUES (3, 'Empresa Baja', 'BAJA', 0, 'es', 0);

INSERT INTO AspNetRoles VALUES ('r-admin', 'Admin');
INSERT INTO AspNetRoles VALUES ('r-super', 'SuperAdmin');
INSERT INTO AspNetUsers (Id, Email, NormalizedEmail, PasswordHash, NombreCompleto, IsActive, EmpresaId, AccesoAdminDesktop, LockoutEnd, AccessFailedCount) VALUES
 ('u-admin', 'admin@demo.local', 'ADMIN@DEMO.LOCAL', 'AQAAAAIAAYagAAAAEC31YET/PoW1jI/9RH2VqylGlPq9UPxtxF5jtExb31zd1iQJji/vyMY+jOQ+TxMwww==', 'Laura Martinez Paz', 1, 1, 1, NULL, 0),
 ('u-super', 'super@demo.local', 'SUPER@DEMO.LOCAL', 'AQAAAAIAAYagAAAAEC31YET/PoW1jI/9RH2VqylGlPq9UPxtxF5jtExb31zd1iQJji/vyMY+jOQ+TxMwww==', 'Sergio Super', 1, 1, 0, NULL, 0),
 ('u-inactivo', 'inactivo@demo.local', 'INACTIVO@DEMO.LOCAL', 'AQAAAAIAAYagAAAAEC31YET/PoW1jI/9RH2VqylGlPq9UPxtxF5jtExb31zd1iQJji/vyMY+jOQ+TxMwww==', 'Ines Inactiva', 0, 1, 1, NULL, 0),
 ('u-web', 'web@demo.local', 'WEB@DEMO.LOCAL', 'AQAAAAIAAYagAAAAEC31YET/PoW1jI/9RH2VqylGlPq9UPxtxF5jtExb31zd1iQJji/vyMY+jOQ+TxMwww==', 'Walter Web', 1, 1, 0, NULL, 0),
 ('u-bloqueado', 'bloqueado@demo.local', 'BLOQUEADO@DEMO.LOCAL', 'AQAAAAIAAYagAAAAEC31YET/PoW1jI/9RH2VqylGlPq9UPxtxF5jtExb31zd1iQJji/vyMY+jOQ+TxMwww==', 'Bruno Bloqueado', 1, 1, 1, '2099-01-01 00:00:00', 5),
 ('u-baja', 'baja@demo.local', 'BAJA@DEMO.LOCAL', 'AQAAAAIAAYagAAAAEC31YET/PoW1jI/9RH2VqylGlPq9UPxtxF5jtExb31zd1iQJji/vyMY+jOQ+TxMwww==', 'Beatriz Baja', 1, 3, 1, NULL, 0);
INSERT INTO AspNetUserRoles VALUES ('u-admin', 'r-admin');
INSERT INTO AspNetUserRoles VALUES ('u-super', 'r-super');
INSERT INTO AspNetUserRoles VALUES ('u-web', 'r-admin');

INSERT INTO DONELegajos (nLegajoID, nEmpresaID, sNumeroLegajo, sApellido, sNombre, sQrToken, lActiva) VALUES
 (1, 1, '1001', 'Gomez', 'Ana', '6f1c2a9e-3b4d-4e5f-8a7b-1c2d3e4f5a61', 1),
 (2, 1, '1002', 'Perez', 'Juan', '0b9a8c7d-6e5f-4a3b-9c2d-1e0f2a3b4c52', 1),
 (3, 1, '1003', 'Lopez', 'Maria', '7d6c5b4a-3e2f-4a1b-8c9d-0e1f2a3b4c73', 0),
 (4, 1, '1004', 'Diaz', 'Carla', '9e8d7c6b-5a4f-4e3d-8c2b-1a0f9e8d7c84', 1),
 (5, 1, '1005', 'Sosa', 'Pedro', '2a3b4c5d-6e7f-4a8b-9c0d-1e2f3a4b5c95', 1),
 (6, 2, '2001', 'Ruiz', 'Carlos', 'c4d5e6f7-a8b9-4c0d-8e1f-2a3b4c5d6e06', 1),
 (7, 1, '1006', 'Vega', 'Lucia', NULL, 1);
INSERT INTO DONELegajoPines VALUES (1, '2oCf9EofhZcdaTx0kiYSkyfPcusF9UsKX1U6bfp+rVQ=', 's4lA', 0, NULL);
INSERT INTO DONELegajoPines VALUES (2, 'ROZqeWSEDVxewZaASl0I5Y/YsekJuY7Hc8dAw0aiKG0=', 's4lB', 0, NULL);
INSERT INTO DONELegajoPines VALUES (4, 'DyNr4m+8P6W403BrSdF91A0p2iBSqGNgveRDhiXrYYc=', 's4lC', 1, NULL);
INSERT INTO DONELegajoPines VALUES (5, '824cmAFoRi7ObA7jnI2O528Pz211xA98gMD1FS8qLIs=', 's4lD', 0, '2020-01-01 08:00:00');
INSERT INTO DONELegajoSucursales VALUES (1, 1, 1, 1, 1);
INSERT INTO DONELegajoSucursales VALUES (2, 1, 1, 0, 1);
INSERT INTO DONETerminales VALUES (1, 1, 'Terminal Recepcion', 1);
INSERT INTO DONEVariablesSistema VALUES (1, 'FichadaModoOffline', '1');
INSERT INTO DONEVariablesSistema VALUES (1, 'PinExpiraDias', '90');
