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

-- Issue 6: presupuestos (contraloría)
CREATE TABLE CTRA_BusinessUnit (
    IdBusinessUnit serial PRIMARY KEY,
    Name varchar(100) NOT NULL
);

-- Catálogo de cuentas: TypeAccount 1 maestra, 2 de mayor, 3 subcuenta; IdParentBudgetAccount 0 en el primer nivel
CREATE TABLE CTRA_BudgetAccount (
    IdBudgetAccount serial PRIMARY KEY,
    TypeAccount int NOT NULL,
    IdParentBudgetAccount int NOT NULL DEFAULT 0,
    Code varchar(50),
    Name varchar(200) NOT NULL,
    Description varchar(500),
    Active int NOT NULL DEFAULT 1
);

-- Segmentos (departamentos) de cada unidad de negocio
CREATE TABLE CTRA_Segment (
    IdSegment serial PRIMARY KEY,
    IdBusinessUnit int NOT NULL REFERENCES CTRA_BusinessUnit (IdBusinessUnit),
    Code varchar(50),
    Name varchar(200) NOT NULL
);

-- Presupuesto por cuenta de mayor, segmento, año y mes
CREATE TABLE CTRA_BudgetAmount (
    IdBudgetAmount serial PRIMARY KEY,
    IdBudgetAccount int NOT NULL REFERENCES CTRA_BudgetAccount (IdBudgetAccount),
    IdSegment int NOT NULL REFERENCES CTRA_Segment (IdSegment),
    Anio int NOT NULL,
    Mes int NOT NULL,
    Importe numeric(18,2) NOT NULL DEFAULT 0
);

-- Movimientos ejercidos por cuenta de mayor y segmento
CREATE TABLE CTRA_BudgetMovement (
    IdBudgetMovement serial PRIMARY KEY,
    IdBudgetAccount int NOT NULL REFERENCES CTRA_BudgetAccount (IdBudgetAccount),
    IdSegment int NOT NULL REFERENCES CTRA_Segment (IdSegment),
    Anio int NOT NULL,
    Mes int NOT NULL,
    Fecha date NOT NULL,
    Concepto varchar(300),
    Importe numeric(18,2) NOT NULL DEFAULT 0
);

-- Notas de un renglón del avance: Id1..Id3 son los ids de cada nivel en el orden del ranking (0 si no aplica)
CREATE TABLE CTRA_BudgetNote (
    IdBudgetNote serial PRIMARY KEY,
    Id1 int NOT NULL DEFAULT 0,
    Id2 int NOT NULL DEFAULT 0,
    Id3 int NOT NULL DEFAULT 0,
    Nota varchar(1000),
    Prioridad int NOT NULL DEFAULT 0,
    Fecha timestamp NOT NULL
);

-- Cuentas presupuestadas por autorizar
CREATE TABLE CTRA_BudgetedAccount (
    IdBudgetedAccount serial PRIMARY KEY,
    IdBudgetAccount int NOT NULL REFERENCES CTRA_BudgetAccount (IdBudgetAccount),
    IdSegment int NOT NULL REFERENCES CTRA_Segment (IdSegment),
    Anio int NOT NULL,
    Mes int NOT NULL,
    Importe numeric(18,2) NOT NULL DEFAULT 0,
    ImporteAutorizado numeric(18,2) NOT NULL DEFAULT 0,
    Autorizado int NOT NULL DEFAULT 0,
    IdUsuarioAutoriza int,
    FechaAutorizacion timestamp
);

-- Bitácora de presupuestos
CREATE TABLE CTRA_BudgetLog (
    IdBudgetLog serial PRIMARY KEY,
    IdUsuario int NOT NULL,
    Fecha timestamp NOT NULL,
    Accion varchar(100) NOT NULL,
    Detalle varchar(500)
);
