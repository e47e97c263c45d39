-- Tables and columns that FendeLia and the fichador (TEntradaSalida) read and write.
-- The SQL Server stand-in (stubs/SqlServerStandIn) creates its database from this file.
CREATE TABLE AspNetUsers (
    Id NVARCHAR(450) NOT NULL PRIMARY KEY,
    Email NVARCHAR(256),
    NormalizedEmail NVARCHAR(256),
    PasswordHash NVARCHAR(500),
    NombreCompleto NVARCHAR(200),
    IsActive BIT NOT NULL DEFAULT 1,
    EmpresaId INT,
    AccesoAdminDesktop BIT NOT NULL DEFAULT 0,
    LockoutEnd DATETIME,
    AccessFailedCount INT NOT NULL DEFAULT 0
);
CREATE TABLE AspNetRoles (Id NVARCHAR(450) NOT NULL PRIMARY KEY, Name NVARCHAR(256));
CREATE TABLE AspNetUserRoles (UserId NVARCHAR(450) NOT NULL, RoleId NVARCHAR(450) NOT NULL, PRIMARY KEY (UserId, RoleId));
CREATE TABLE DONEEmpresas (
    nEmpresaID INT NOT NULL PRIMARY KEY,
    sDescripcion NVARCHAR(200),
    sCodigo NVARCHAR(50),
    lActiva BIT NOT NULL DEFAULT 1,
    sIdioma NVARCHAR(10),
    nSegundosCorreccionES INT
);
CREATE TABLE DONELegajos (
    nLegajoID INT NOT NULL PRIMARY KEY,
    nEmpresaID INT NOT NULL,
    sNumeroLegajo NVARCHAR(20) NOT NULL,
    sApellido NVARCHAR(100),
    sNombre NVARCHAR(100),
    sQrToken NVARCHAR(64),
    lActiva BIT NOT NULL DEFAULT 1,
    bFoto VARBINARY(MAX)
);
CREATE TABLE DONELegajoHuellas (
    nLegajoID INT NOT NULL,
    nDedoID INT NOT NULL,
    bHuella VARBINARY(MAX),
    nFingerMask INT,
    PRIMARY KEY (nLegajoID, nDedoID)
);
CREATE TABLE DONELegajoPines (
    nLegajoID INT NOT NULL PRIMARY KEY,
    sPinHash NVARCHAR(100),
    sPinSalt NVARCHAR(100),
    lPinMustChange BIT DEFAULT 0,
    dPinChangedAt DATETIME
);
CREATE TABLE DONELegajoSucursales (
    nLegajoID INT NOT NULL,
    nSucursalID INT NOT NULL,
    lPermiteHuella BIT NOT NULL DEFAULT 1,
    lPermitePin BIT NOT NULL DEFAULT 1,
    lPermiteQr BIT NOT NULL DEFAULT 1,
    PRIMARY KEY (nLegajoID, nSucursalID)
);
CREATE TABLE DONETerminales (
    nTerminalID INT NOT NULL PRIMARY KEY,
    nEmpresaID INT NOT NULL,
    sDescripcion NVARCHAR(100),
    nSucursalID INT
);
CREATE TABLE DONEVariablesSistema (
    nEmpresaID INT NOT NULL,
    sClave NVARCHAR(100) NOT NULL,
    sValor NVARCHAR(500),
    PRIMARY KEY (nEmpresaID, sClave)
);
CREATE TABLE DONEFichadas (
    nFichadaID INT IDENTITY(1,1) PRIMARY KEY,
    nEmpresaID INT NOT NULL,
    nLegajoID INT NOT NULL,
    dFechaHora DATETIME NOT NULL,
    sTipo CHAR(1) NOT NULL,
    sOrigen NVARCHAR(20),
    nTerminalID INT,
    nSucursalID INT,
    sModificadoPor NVARCHAR(100),
    dModificadoAt DATETIME
);
