-- Helpers every package stand-in uses, in schema public (each call's search_path is the package, then public).
-- true when a filter value means "no filter"
CREATE OR REPLACE FUNCTION nf(v text) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT v IS NULL OR v = '-1' $$;
-- a timestamp as the callers print it
CREATE OR REPLACE FUNCTION fmt(t timestamp) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT to_char(t, 'DD/MM/YYYY HH24:MI:SS') $$;
