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
