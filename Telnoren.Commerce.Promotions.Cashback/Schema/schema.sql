-- Table of the cashback promotion (LINQ to SQL mapping: src/DataContext.cs), in the shop database;
-- loaded by scripts/db.sh after the shop schema. One row per promotion rule.
CREATE TABLE dbo.promotion_cashback (
    promotionruleid integer NOT NULL PRIMARY KEY,
    fromtotal numeric(18,4) NULL,
    tototal numeric(18,4) NULL,
    returnamount numeric(18,4) NOT NULL
);
