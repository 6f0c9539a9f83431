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

-- Issue 4: carteras 1 y 2 (el par de los libros de saldos y pagos), requisiciones y prorrateo de facturas
INSERT INTO FIN_Wallet (Wallet_ID, Name, Id_Empresa) VALUES
    (1, 'Cartera proveedores', 1), (2, 'Proveedores Pago', 1);
SELECT setval(pg_get_serial_sequence('fin_wallet', 'wallet_id'), (SELECT MAX(Wallet_ID) FROM FIN_Wallet));

-- Compras (ComprasConnection): requisiciones, sus partidas y la lista de compra que factura cada Xml_Id
CREATE TABLE SHOP_Requisicion (
    id_requi serial PRIMARY KEY
);

CREATE TABLE SHOP_ListaCompra (
    id_ListaCompra serial PRIMARY KEY,
    Xml_Id int,
    Material varchar(300),
    Cantidad numeric(18,4) NOT NULL DEFAULT 0
);

CREATE TABLE SHOP_RequisicionDetalle (
    id_partida serial PRIMARY KEY,
    id_requi int NOT NULL REFERENCES SHOP_Requisicion (id_requi),
    id_ListaCompra int REFERENCES SHOP_ListaCompra (id_ListaCompra),
    Material varchar(300),
    Cantidad numeric(18,4) NOT NULL DEFAULT 0
);

-- Monto de una factura asignado a cada renglón de su lista de compra
CREATE TABLE FIN_CtrlXmlApportionment (
    CtrlXmlApportionment_ID serial PRIMARY KEY,
    Xml_Id int NOT NULL REFERENCES FIN_Xml (Xml_Id),
    id_ListaCompra int NOT NULL,
    Amount numeric(18,2) NOT NULL DEFAULT 0,
    Moneda varchar(10),
    IdUserCreated int,
    DateCreated timestamp,
    UNIQUE (Xml_Id, id_ListaCompra)
);
