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

CREATE TABLE FIN_Company (
    Id_Empresa int PRIMARY KEY,
    Name varchar(100) NOT NULL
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
    IdUserCreated int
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
    IdUserCreated int
);

INSERT INTO FIN_Company (Id_Empresa, Name) VALUES
    (1, 'Agro-Mich'), (2, 'TRM'), (3, 'Villita'), (4, 'Empacadora'), (7, 'Agro-Jal');

-- Carteras 1 y 2 (el par de los libros de saldos y pagos), requisiciones y prorrateo de facturas
INSERT INTO FIN_Wallet (Wallet_ID, Name, Id_Empresa, MainPhoto) VALUES
    (1, 'Cartera proveedores', 1, 'logotipo.png'), (2, 'Proveedores Pago', 1, 'logotipo.png');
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
    UNIQUE (Xml_Id, id_ListaCompra)
);

-- Inicio de sesión, semanas, bitácora de errores, cuentas bancarias de proveedores y documentos de clientes del sistema contable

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

-- Semanas ISO (lunes a domingo) desde el primer año que ofrece el resumen de empresas hasta 2030
CREATE TABLE UTIL_Week (
    Week_Id serial PRIMARY KEY,
    Year int NOT NULL,
    WeekNumber int NOT NULL,
    DateInit date NOT NULL,
    DateEnd date NOT NULL
);

INSERT INTO UTIL_Week (Year, WeekNumber, DateInit, DateEnd)
SELECT EXTRACT(isoyear FROM d)::int, EXTRACT(week FROM d)::int, d::date, (d + interval '6 days')::date
FROM generate_series(date '2024-01-01', date '2030-12-23', interval '7 days') AS d;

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
    ServiceType varchar(100),
    International boolean NOT NULL DEFAULT false,
    Pending numeric(18,2) NOT NULL DEFAULT 0
);

-- Acopio (determinaciones de fruta, lotes, incidencias, bonificaciones, archivos, órdenes de trámite)

-- Determinación de pago de fruta de una cartera; Xml_Id es la factura del beneficiario
CREATE TABLE FIN_CtrlLotesDebt (
    CtrlLotesDebt_Id serial PRIMARY KEY,
    Wallet_ID int NOT NULL REFERENCES FIN_Wallet (Wallet_ID),
    Xml_Id int REFERENCES FIN_Xml (Xml_Id),
    Fecha timestamp NOT NULL,
    Description varchar(1000),
    TotalPagar numeric(18,2) NOT NULL DEFAULT 0,
    TotalPagarDescuento numeric(18,2) NOT NULL DEFAULT 0
);

-- Lotes (paletizados) de una determinación con sus pesadas, descuentos e importes
CREATE TABLE Costo_General (
    Id_Costo serial PRIMARY KEY,
    CtrlLotesDebt_Id int NOT NULL REFERENCES FIN_CtrlLotesDebt (CtrlLotesDebt_Id),
    Id_Palletizado int NOT NULL,
    Fecha timestamp NOT NULL,
    Productor varchar(300),
    Huerto varchar(300),
    Acopio varchar(100),
    Pesada1 numeric(18,2) NOT NULL DEFAULT 0,
    Pesada2 numeric(18,2) NOT NULL DEFAULT 0,
    Pesada3 numeric(18,2) NOT NULL DEFAULT 0,
    KgDese numeric(18,2) NOT NULL DEFAULT 0,
    KgDesh numeric(18,2) NOT NULL DEFAULT 0,
    KgGolp numeric(18,2) NOT NULL DEFAULT 0,
    KgMarc numeric(18,2) NOT NULL DEFAULT 0,
    KgMues numeric(18,2) NOT NULL DEFAULT 0,
    DiscountTrash numeric(18,2) NOT NULL DEFAULT 0,
    TotalPagarImporteMX numeric(18,2) NOT NULL DEFAULT 0,
    TotalPagar numeric(18,2) NOT NULL DEFAULT 0
);

-- Incidencias (ajustes) de un lote dentro de una determinación
CREATE TABLE Costos_AjustesDeterminacion (
    Id_Descuento serial PRIMARY KEY,
    Id_Determinacion int NOT NULL REFERENCES FIN_CtrlLotesDebt (CtrlLotesDebt_Id),
    Lote int NOT NULL,
    Descripcion varchar(200) NOT NULL,
    Comentario varchar(1000),
    Importe numeric(18,2) NOT NULL DEFAULT 0
);

-- Bonificaciones de un lote (Descripcion es un nombre de ACO_CatalogoBonificaciones)
CREATE TABLE ACO_BonificacionesLote (
    Id_BonificacionLote serial PRIMARY KEY,
    Id_Palletizado int NOT NULL,
    Descripcion varchar(200) NOT NULL,
    Kilos numeric(18,2) NOT NULL DEFAULT 0,
    Precio numeric(18,4) NOT NULL DEFAULT 0
);

-- Archivos que el productor (beneficiario) sube para su determinación
CREATE TABLE ACO_ArchivosDeterminacion (
    Id_Archivo serial PRIMARY KEY,
    Id_Determinacion int NOT NULL REFERENCES FIN_CtrlLotesDebt (CtrlLotesDebt_Id),
    Provider_ID int REFERENCES UTIL_Provider (Provider_ID),
    Ruta_Archivo varchar(300) NOT NULL,
    Tipo_Archivo varchar(20) NOT NULL,
    Nombre_Archivo varchar(300) NOT NULL,
    Validacion varchar(50)
);

-- Archivos extra del expediente de una determinación (nombre sin extensión; Tipo con su punto)
CREATE TABLE ACO_ArchivosExpediente (
    Id_ArchivoExpediente serial PRIMARY KEY,
    Id_Determinacion int NOT NULL REFERENCES FIN_CtrlLotesDebt (CtrlLotesDebt_Id),
    Nombre_Archivo varchar(300) NOT NULL,
    Tipo varchar(20) NOT NULL,
    IdUserCreated int
);

-- Conceptos comerciales de proveedores cargados a los lotes
CREATE TABLE ACO_ConceptosComerciales (
    Id_Concepto serial PRIMARY KEY,
    Codigo_Proveedor varchar(30) NOT NULL,
    Nombre varchar(300) NOT NULL,
    Fecha timestamp NOT NULL,
    Lote int NOT NULL,
    Concepto varchar(300) NOT NULL,
    Saldo_Documento numeric(18,2) NOT NULL DEFAULT 0,
    PrecioKilo numeric(18,4) NOT NULL DEFAULT 0,
    KilosTotales numeric(18,2) NOT NULL DEFAULT 0
);

-- Órdenes de trámite que los productores piden desde la web para un folio de corte, con su archivo (ticket)
CREATE TABLE ACO_FolioTramite (
    Id_FolioTramite serial PRIMARY KEY,
    Folio int NOT NULL,
    Id_Usuario int NOT NULL,
    Nombre varchar(300) NOT NULL,
    Telefono_Usuario varchar(20),
    Fecha timestamp NOT NULL,
    Estatus varchar(50) NOT NULL,
    IsAprobado int NOT NULL DEFAULT 0,
    Folio_Aprobado int,
    Ruta_Archivo varchar(300),
    Nombre_Archivo varchar(300)
);

-- Corridas (lotes) de un folio de corte; Folio_Aprobado es el folio que les da la aprobación
CREATE TABLE ACO_Corridas (
    Id_Corrida serial PRIMARY KEY,
    FolioCorte int NOT NULL,
    Fecha_Corte timestamp NOT NULL,
    Nombre_Productor varchar(300),
    Nombre_Huerto varchar(300),
    Registro_Huerto varchar(50),
    Id_Palletizado int NOT NULL,
    Fecha_Lote_Corrida timestamp NOT NULL,
    Folio_Aprobado int
);

-- Cola de SMS a productores (Status 0 = en cola)
CREATE TABLE Notify_SmsPagoProductores (
    Id_Notify serial PRIMARY KEY,
    Id_Usuario int NOT NULL,
    Message varchar(500) NOT NULL,
    Phone_Dest varchar(20),
    Status int NOT NULL DEFAULT 0
);

-- Presupuestos (contraloría)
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
    IdUsuarioAutoriza int
);

-- Bitácora de presupuestos
CREATE TABLE CTRA_BudgetLog (
    IdBudgetLog serial PRIMARY KEY,
    IdUsuario int NOT NULL,
    Fecha timestamp NOT NULL,
    Accion varchar(100) NOT NULL,
    Detalle varchar(500)
);
