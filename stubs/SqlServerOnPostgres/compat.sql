-- Stands in for SQL Server's built-in functions and its string "+": the objects the T-SQL that
-- LINQ to SQL writes still needs once SqlServerOnPostgres has rewritten it for PostgreSQL.
-- Loaded once per database by scripts/db.sh; safe to load again.

-- 'a' + 'b' joins strings (NULL when either side is NULL, as in SQL Server).
CREATE OR REPLACE FUNCTION public.tsql_concat(a text, b text) RETURNS text
    LANGUAGE sql IMMUTABLE STRICT PARALLEL SAFE AS 'SELECT a || b';
DO $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_operator
                   WHERE oprname = '+' AND oprleft = 'text'::regtype AND oprright = 'text'::regtype) THEN
        CREATE OPERATOR public.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = public.tsql_concat);
    END IF;
END $$;

-- LEN ignores trailing spaces.
CREATE OR REPLACE FUNCTION public.len(s text) RETURNS integer
    LANGUAGE sql IMMUTABLE STRICT PARALLEL SAFE AS $$SELECT length(rtrim(s, ' '))$$;

-- DATALENGTH of a string counts NVarChar bytes (two a character), as LINQ to SQL expects.
CREATE OR REPLACE FUNCTION public.datalength(s text) RETURNS integer
    LANGUAGE sql IMMUTABLE STRICT PARALLEL SAFE AS 'SELECT 2 * length(s)';
CREATE OR REPLACE FUNCTION public.datalength(b bytea) RETURNS integer
    LANGUAGE sql IMMUTABLE STRICT PARALLEL SAFE AS 'SELECT octet_length(b)';

-- CHARINDEX(find, s [, start]): 1-based position, 0 when absent; case-insensitive like the
-- default SQL Server collation.
CREATE OR REPLACE FUNCTION public.charindex(find text, s text) RETURNS integer
    LANGUAGE sql IMMUTABLE STRICT PARALLEL SAFE AS 'SELECT strpos(lower(s), lower(find))';
CREATE OR REPLACE FUNCTION public.charindex(find text, s text, start integer) RETURNS integer
    LANGUAGE sql IMMUTABLE STRICT PARALLEL SAFE AS $$
    SELECT CASE WHEN p = 0 THEN 0 ELSE p + st - 1 END
    FROM (SELECT greatest(start, 1) AS st) x,
         LATERAL (SELECT strpos(lower(substr(s, x.st)), lower(find)) AS p) y$$;

CREATE OR REPLACE FUNCTION public.getdate() RETURNS timestamp
    LANGUAGE sql STABLE PARALLEL SAFE AS 'SELECT statement_timestamp()::timestamp';
CREATE OR REPLACE FUNCTION public.getutcdate() RETURNS timestamp
    LANGUAGE sql STABLE PARALLEL SAFE AS $$SELECT statement_timestamp() AT TIME ZONE 'UTC'$$;
CREATE OR REPLACE FUNCTION public.newid() RETURNS uuid
    LANGUAGE sql VOLATILE PARALLEL SAFE AS 'SELECT gen_random_uuid()';

-- DATEDIFF/DATEADD/DATEPART; the rewriter turns the unit keyword into a string
-- (DATEDIFF(DAY, a, b) -> datediff('day', a, b)). DATEDIFF counts unit boundaries crossed;
-- weeks start on Sunday (SET DATEFIRST 7).
CREATE OR REPLACE FUNCTION public.datediff(unit text, a timestamp, b timestamp) RETURNS integer
    LANGUAGE sql IMMUTABLE STRICT PARALLEL SAFE AS $$
    SELECT CAST(CASE lower(unit)
        WHEN 'year' THEN date_part('year', b) - date_part('year', a)
        WHEN 'yy' THEN date_part('year', b) - date_part('year', a)
        WHEN 'yyyy' THEN date_part('year', b) - date_part('year', a)
        WHEN 'quarter' THEN (date_part('year', b) * 4 + date_part('quarter', b)) - (date_part('year', a) * 4 + date_part('quarter', a))
        WHEN 'qq' THEN (date_part('year', b) * 4 + date_part('quarter', b)) - (date_part('year', a) * 4 + date_part('quarter', a))
        WHEN 'q' THEN (date_part('year', b) * 4 + date_part('quarter', b)) - (date_part('year', a) * 4 + date_part('quarter', a))
        WHEN 'month' THEN (date_part('year', b) * 12 + date_part('month', b)) - (date_part('year', a) * 12 + date_part('month', a))
        WHEN 'mm' THEN (date_part('year', b) * 12 + date_part('month', b)) - (date_part('year', a) * 12 + date_part('month', a))
        WHEN 'm' THEN (date_part('year', b) * 12 + date_part('month', b)) - (date_part('year', a) * 12 + date_part('month', a))
        WHEN 'week' THEN floor((b::date - date '1970-01-04') / 7.0) - floor((a::date - date '1970-01-04') / 7.0)
        WHEN 'wk' THEN floor((b::date - date '1970-01-04') / 7.0) - floor((a::date - date '1970-01-04') / 7.0)
        WHEN 'ww' THEN floor((b::date - date '1970-01-04') / 7.0) - floor((a::date - date '1970-01-04') / 7.0)
        WHEN 'hour' THEN floor(extract(epoch FROM b) / 3600) - floor(extract(epoch FROM a) / 3600)
        WHEN 'hh' THEN floor(extract(epoch FROM b) / 3600) - floor(extract(epoch FROM a) / 3600)
        WHEN 'minute' THEN floor(extract(epoch FROM b) / 60) - floor(extract(epoch FROM a) / 60)
        WHEN 'mi' THEN floor(extract(epoch FROM b) / 60) - floor(extract(epoch FROM a) / 60)
        WHEN 'n' THEN floor(extract(epoch FROM b) / 60) - floor(extract(epoch FROM a) / 60)
        WHEN 'second' THEN floor(extract(epoch FROM b)) - floor(extract(epoch FROM a))
        WHEN 'ss' THEN floor(extract(epoch FROM b)) - floor(extract(epoch FROM a))
        WHEN 's' THEN floor(extract(epoch FROM b)) - floor(extract(epoch FROM a))
        WHEN 'millisecond' THEN floor(extract(epoch FROM b) * 1000) - floor(extract(epoch FROM a) * 1000)
        WHEN 'ms' THEN floor(extract(epoch FROM b) * 1000) - floor(extract(epoch FROM a) * 1000)
        WHEN 'microsecond' THEN floor(extract(epoch FROM b) * 1000000) - floor(extract(epoch FROM a) * 1000000)
        WHEN 'mcs' THEN floor(extract(epoch FROM b) * 1000000) - floor(extract(epoch FROM a) * 1000000)
        WHEN 'nanosecond' THEN (floor(extract(epoch FROM b) * 1000000) - floor(extract(epoch FROM a) * 1000000)) * 1000
        WHEN 'ns' THEN (floor(extract(epoch FROM b) * 1000000) - floor(extract(epoch FROM a) * 1000000)) * 1000
        ELSE b::date - a::date END AS integer)$$;

-- DATEADD drops the fraction of n, as SQL Server does.
CREATE OR REPLACE FUNCTION public.dateadd(unit text, n double precision, d timestamp) RETURNS timestamp
    LANGUAGE sql IMMUTABLE STRICT PARALLEL SAFE AS $$
    SELECT d + trunc(n) * CASE lower(unit)
        WHEN 'year' THEN interval '1 year' WHEN 'yy' THEN interval '1 year' WHEN 'yyyy' THEN interval '1 year'
        WHEN 'quarter' THEN interval '3 months' WHEN 'qq' THEN interval '3 months' WHEN 'q' THEN interval '3 months'
        WHEN 'month' THEN interval '1 month' WHEN 'mm' THEN interval '1 month' WHEN 'm' THEN interval '1 month'
        WHEN 'week' THEN interval '7 days' WHEN 'wk' THEN interval '7 days' WHEN 'ww' THEN interval '7 days'
        WHEN 'hour' THEN interval '1 hour' WHEN 'hh' THEN interval '1 hour'
        WHEN 'minute' THEN interval '1 minute' WHEN 'mi' THEN interval '1 minute' WHEN 'n' THEN interval '1 minute'
        WHEN 'second' THEN interval '1 second' WHEN 'ss' THEN interval '1 second' WHEN 's' THEN interval '1 second'
        WHEN 'millisecond' THEN interval '1 millisecond' WHEN 'ms' THEN interval '1 millisecond'
        WHEN 'microsecond' THEN interval '1 microsecond' WHEN 'mcs' THEN interval '1 microsecond'
        WHEN 'nanosecond' THEN interval '0.001 microsecond' WHEN 'ns' THEN interval '0.001 microsecond'
        ELSE interval '1 day' END$$;

CREATE OR REPLACE FUNCTION public.datepart(unit text, d timestamp) RETURNS integer
    LANGUAGE sql IMMUTABLE STRICT PARALLEL SAFE AS $$
    SELECT CAST(CASE lower(unit)
        WHEN 'year' THEN date_part('year', d) WHEN 'yy' THEN date_part('year', d) WHEN 'yyyy' THEN date_part('year', d)
        WHEN 'quarter' THEN date_part('quarter', d) WHEN 'qq' THEN date_part('quarter', d) WHEN 'q' THEN date_part('quarter', d)
        WHEN 'month' THEN date_part('month', d) WHEN 'mm' THEN date_part('month', d) WHEN 'm' THEN date_part('month', d)
        WHEN 'dayofyear' THEN date_part('doy', d) WHEN 'dy' THEN date_part('doy', d) WHEN 'y' THEN date_part('doy', d)
        WHEN 'week' THEN floor((date_part('doy', d) - 1 + date_part('dow', date_trunc('year', d))) / 7) + 1
        WHEN 'wk' THEN floor((date_part('doy', d) - 1 + date_part('dow', date_trunc('year', d))) / 7) + 1
        WHEN 'ww' THEN floor((date_part('doy', d) - 1 + date_part('dow', date_trunc('year', d))) / 7) + 1
        WHEN 'weekday' THEN date_part('dow', d) + 1 WHEN 'dw' THEN date_part('dow', d) + 1 WHEN 'w' THEN date_part('dow', d) + 1
        WHEN 'hour' THEN date_part('hour', d) WHEN 'hh' THEN date_part('hour', d)
        WHEN 'minute' THEN date_part('minute', d) WHEN 'mi' THEN date_part('minute', d) WHEN 'n' THEN date_part('minute', d)
        WHEN 'second' THEN floor(date_part('second', d)) WHEN 'ss' THEN floor(date_part('second', d)) WHEN 's' THEN floor(date_part('second', d))
        WHEN 'millisecond' THEN floor(date_part('milliseconds', d))::integer % 1000
        WHEN 'ms' THEN floor(date_part('milliseconds', d))::integer % 1000
        WHEN 'microsecond' THEN date_part('microseconds', d)::integer % 1000000
        WHEN 'mcs' THEN date_part('microseconds', d)::integer % 1000000
        WHEN 'nanosecond' THEN (date_part('microseconds', d)::integer % 1000000) * 1000
        WHEN 'ns' THEN (date_part('microseconds', d)::integer % 1000000) * 1000
        ELSE date_part('day', d) END AS integer)$$;
