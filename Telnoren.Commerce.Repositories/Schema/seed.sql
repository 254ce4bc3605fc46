-- The plainest data the shop needs to start, loaded by scripts/db.sh after schema.sql and
-- stubs/Telnoren.Framework/connect.sql.

-- The shop setting, with the values EntityRepositories.ShopSetting falls back to, and its
-- built-in image sizes (the thumbnail size is named "Thumnail", as the code looks it up).
INSERT INTO dbo.shopsetting (id, priceindex, threadculture, currencyisocode, sizeunit, weightunit,
                             enablestock, thumbnailwidth, thumbnailheight, defaultdeliverydays)
VALUES (1, 0, 'en', 'USD', 'CM', 'KG', 0, 100, 100, 0);

INSERT INTO dbo.imagesize (name, width, height, iscustom) VALUES
    ('Thumnail', 100, 100, 0),
    ('Detail', 500, 500, 0),
    ('Cart', 50, 50, 0),
    ('List', 50, 50, 0);

INSERT INTO dbo.country (countrycode, countryname) VALUES ('US', 'United States');

-- The administrator: login "admin", password "Change.Me1" (the shop's DefaultPassword; change it
-- after the first sign-in). The hash is PBKDF2 (HMAC-SHA1, 10000 rounds, 32 bytes) of the
-- password with the salt, both Base64, as stubs/Telnoren.Framework/Connect/UserServices.cs makes
-- and checks it.
INSERT INTO dbo.connectuser (username, email, firstname, lastname, passwordsalt, passwordhash, createdate)
VALUES ('admin', 'admin@localhost', 'Shop', 'Administrator',
        'Z/zWi2odusSARIPxqnhogw==', 'VHWnuE5oVYEjc/LmTYBwE8N9FrFqoI/lFY1NQ7CO3a8=', CURRENT_TIMESTAMP);

INSERT INTO dbo.administrator (username) VALUES ('admin');

INSERT INTO dbo.customer (username, firstname, lastname, mailaddress, countrycode,
                          savingpoint, starlevel, createdate)
VALUES ('admin', 'Shop', 'Administrator', 'admin@localhost', 'US', 0, 0, CURRENT_TIMESTAMP);
