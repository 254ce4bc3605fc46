-- Table of the discount-by-product promotion (LINQ to SQL mapping: src/Promotion_DiscountByProduct.cs),
-- in the shop database; loaded by scripts/db.sh after the shop schema. One row per promotion rule.
-- ReduceType: 1 fee, 2 percentage (ReduceValue a fraction from 0 to 1).
CREATE TABLE dbo.promotion_discountbyproduct (
    discountruleid integer NOT NULL PRIMARY KEY,
    reducetype integer NOT NULL,
    reducevalue numeric(18,3) NOT NULL,
    productid integer NOT NULL
);
