-- Tablas de BrataVan en PostgreSQL (el sustituto local del SQL Server que usa el programa).

-- Descuentos al productor por paletizado (FIN_CostoDescProductorViewModel)
CREATE TABLE Costos_DescProductor (
    Id_DesctoProductor serial PRIMARY KEY,
    Concepto varchar(200),
    Descuento real NOT NULL,
    Id_Paletizado int NOT NULL
);

-- Catálogo de incidencias (IncidenciasViewModel)
CREATE TABLE Costos_CatalogoAjustes (
    Id_Ajuste serial PRIMARY KEY,
    nombre varchar(200) NOT NULL
);

-- Catálogo de bonificaciones (BonificacionesViewModel)
CREATE TABLE ACO_CatalogoBonificaciones (
    Id_Bonificacion serial PRIMARY KEY,
    nombre varchar(200) NOT NULL
);

-- Núcleo de finanzas, compartido por las empresas, carteras, proveedores, facturas, deudas y pagos.
-- Cada issue agrega sus propias tablas al final de este archivo.

CREATE TABLE FIN_Company (
    Id_Empresa int PRIMARY KEY,
    Name varchar(100) NOT NULL,
    IsEnabled boolean NOT NULL DEFAULT true
);

-- Una cartera (Proveedores, Proyectos, Fruta, clientes) de una empresa
CREATE TABLE FIN_Wallet (
    Wallet_ID serial PRIMARY KEY,
    Name varchar(100) NOT NULL,
    Id_Empresa int NOT NULL REFERENCES FIN_Company (Id_Empresa),
    MainPhoto varchar(300)
);

CREATE TABLE UTIL_Provider (
    Provider_ID serial PRIMARY KEY,
    Wallet_ID int REFERENCES FIN_Wallet (Wallet_ID),
    ProviderName varchar(300) NOT NULL,
    RFC varchar(20),
    ConceptCustom varchar(300),
    IsForeign boolean NOT NULL DEFAULT false,
    IsAduanal boolean NOT NULL DEFAULT false,
    IsServicios boolean NOT NULL DEFAULT false,
    DiscountMXN numeric(18,2) NOT NULL DEFAULT 0,
    DiscountUSD numeric(18,2) NOT NULL DEFAULT 0,
    BankName varchar(100),
    Clabe varchar(30),
    BankNameUSD varchar(100),
    ClabeUSD varchar(30),
    Address varchar(300),
    Description varchar(300),
    IsEnabled boolean NOT NULL DEFAULT true,
    IdUserCreated int,
    IdUserModified int
);

-- Periodos de pago de una cartera; uno es el actual
CREATE TABLE FIN_PeriodPayment (
    PeriodPayment_ID serial PRIMARY KEY,
    Wallet_ID int NOT NULL REFERENCES FIN_Wallet (Wallet_ID),
    DateInit date NOT NULL,
    DateEnd date NOT NULL,
    WeekNumber int NOT NULL,
    IsActual boolean NOT NULL DEFAULT false,
    IdUserCreated int,
    IdUserModified int
);

-- Facturas (CFDI subidos o capturados); con Wallet_ID son deudas de esa cartera y Pending* es lo que falta pagar
CREATE TABLE FIN_Xml (
    Xml_Id serial PRIMARY KEY,
    Id_Empresa int REFERENCES FIN_Company (Id_Empresa),
    Wallet_ID int REFERENCES FIN_Wallet (Wallet_ID),
    Provider_ID int REFERENCES UTIL_Provider (Provider_ID),
    UUID varchar(50) UNIQUE,
    Folio varchar(50),
    DateFactura timestamp,
    ProviderName varchar(300),
    ProviderRFC varchar(20),
    ReceptorRFC varchar(20),
    Moneda varchar(10),
    MetodoPago varchar(10),
    TotalMXN numeric(18,2) NOT NULL DEFAULT 0,
    TotalUSD numeric(18,2) NOT NULL DEFAULT 0,
    PendingMXN numeric(18,2) NOT NULL DEFAULT 0,
    PendingUSD numeric(18,2) NOT NULL DEFAULT 0,
    PaymentConcept varchar(300),
    ConceptCustom varchar(300),
    TotalRetenciones numeric(18,2) NOT NULL DEFAULT 0,
    TotalImpuestosTransladados numeric(18,2) NOT NULL DEFAULT 0,
    TasaCuota numeric(18,6) NOT NULL DEFAULT 0,
    FileName varchar(300),
    segmentoNegocio varchar(100),
    UsuarioAutoriza varchar(100),
    IdUserCreated int,
    DateCreated timestamp
);

CREATE TABLE FIN_ConceptosXml (
    ConceptosXml_Id serial PRIMARY KEY,
    Xml_Id int NOT NULL REFERENCES FIN_Xml (Xml_Id),
    Cantidad numeric(18,4) NOT NULL DEFAULT 0,
    Description varchar(1000),
    ClaveProdServ varchar(20),
    ValorUnitario numeric(18,4) NOT NULL DEFAULT 0,
    TotalMXN numeric(18,2) NOT NULL DEFAULT 0,
    TotalUSD numeric(18,2) NOT NULL DEFAULT 0
);

-- Pagos programados de un periodo: cada renglón paga (total o parcialmente) una deuda
CREATE TABLE FIN_CtrlScheduledPayment (
    CtrlScheduledPayment_ID serial PRIMARY KEY,
    PeriodPayment_ID int NOT NULL REFERENCES FIN_PeriodPayment (PeriodPayment_ID),
    Xml_Id int NOT NULL REFERENCES FIN_Xml (Xml_Id),
    TotalMXN numeric(18,2) NOT NULL DEFAULT 0,
    TotalUSD numeric(18,2) NOT NULL DEFAULT 0,
    Discount numeric(18,2) NOT NULL DEFAULT 0,
    ConceptCustom varchar(300),
    OffTime boolean NOT NULL DEFAULT false,
    IdUserCreated int,
    DateCreated timestamp
);

INSERT INTO FIN_Company (Id_Empresa, Name) VALUES
    (1, 'Agro-Mich'), (2, 'TRM'), (3, 'Villita'), (4, 'Empacadora'), (7, 'Agro-Jal');

-- Issue 3: sign-in, weeks, error log, provider bank accounts and the accounting system's customer documents

CREATE TABLE AUT_User (
    Id_User serial PRIMARY KEY,
    UserName varchar(100) NOT NULL UNIQUE,
    Password varchar(200) NOT NULL,
    EnableFinances boolean NOT NULL DEFAULT false,
    EnableShopping boolean NOT NULL DEFAULT false,
    EnableBudgets boolean NOT NULL DEFAULT false,
    IsSuperUser boolean NOT NULL DEFAULT false
);

CREATE TABLE AUT_Role (
    Role_ID serial PRIMARY KEY,
    RoleName varchar(100) NOT NULL
);

CREATE TABLE AUT_UserRole (
    Id_User int NOT NULL REFERENCES AUT_User (Id_User),
    Role_ID int NOT NULL REFERENCES AUT_Role (Role_ID),
    PRIMARY KEY (Id_User, Role_ID)
);

CREATE TABLE AUT_RolePermission (
    Role_ID int NOT NULL REFERENCES AUT_Role (Role_ID),
    Permission varchar(100) NOT NULL,
    PRIMARY KEY (Role_ID, Permission)
);

-- Cada entrada de un usuario a un área (FINANZAS, COMPRAS, PRESUPUESTOS)
CREATE TABLE AUT_EntryRegistration (
    EntryRegistration_ID serial PRIMARY KEY,
    Id_User int NOT NULL REFERENCES AUT_User (Id_User),
    Area varchar(20) NOT NULL,
    DateEntry timestamp NOT NULL
);

-- Semanas ISO (lunes a domingo) de los años que ofrece el resumen de empresas
CREATE TABLE UTIL_Week (
    Week_Id serial PRIMARY KEY,
    Year int NOT NULL,
    WeekNumber int NOT NULL,
    DateInit date NOT NULL,
    DateEnd date NOT NULL
);

INSERT INTO UTIL_Week (Year, WeekNumber, DateInit, DateEnd)
SELECT EXTRACT(isoyear FROM d)::int, EXTRACT(week FROM d)::int, d::date, (d + interval '6 days')::date
FROM generate_series(date '2024-01-01', date '2026-12-28', interval '7 days') AS d;

CREATE TABLE UTIL_ErrorLog (
    ErrorLog_ID serial PRIMARY KEY,
    IdUser int NOT NULL,
    ErrorMessage varchar(4000),
    LogDate timestamp NOT NULL
);

-- Cuentas bancarias de un proveedor en una cartera; una es la principal
CREATE TABLE UTIL_ProviderDataBank (
    id_providerDataBank serial PRIMARY KEY,
    Provider_ID int NOT NULL REFERENCES UTIL_Provider (Provider_ID),
    Wallet_ID int NOT NULL,
    BankNameMXN varchar(100),
    ClabeMXN varchar(30),
    BankNameUSD varchar(100),
    ClabeUSD varchar(30),
    Referencia varchar(100),
    IsPrincipal boolean NOT NULL DEFAULT false,
    IdUserCreated int,
    IdUserModified int
);

-- Documentos de clientes del sistema contable (CONTPAQ). Report_ID 11 a 18 es el conjunto de una empresa:
-- impar = ingresos por cobrar, par = pagos (11/12 Agro-Mich, 13/14 TRM, 15/16 Villita, 17/18 Agro-Jal)
CREATE TABLE CONTPAQ_CustomerDocument (
    Document_ID serial PRIMARY KEY,
    Report_ID int NOT NULL,
    CustomerName varchar(300),
    ServiceType varchar(100),
    Pending numeric(18,2) NOT NULL DEFAULT 0
);
