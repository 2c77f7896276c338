-- Page entities on PostgreSQL: the table and the stored functions PageEntityFactory runs.
-- Result columns in the order the readers use: page GUID, id, entity type, site id.
CREATE TABLE IF NOT EXISTS tblPageEntity (
    id serial PRIMARY KEY,
    pageGuid uuid NOT NULL UNIQUE,
    entityType integer NOT NULL,
    siteId integer NOT NULL
);

CREATE OR REPLACE FUNCTION spGetPageEntityByID(p_id integer)
RETURNS TABLE (pageGuid uuid, id integer, entityType integer, siteId integer) LANGUAGE sql AS $$
    SELECT e.pageGuid, e.id, e.entityType, e.siteId FROM tblPageEntity e WHERE e.id = p_id;
$$;

CREATE OR REPLACE FUNCTION spGetPageEntityByPageGUID(p_guid uuid)
RETURNS TABLE (pageGuid uuid, id integer, entityType integer, siteId integer) LANGUAGE sql AS $$
    SELECT e.pageGuid, e.id, e.entityType, e.siteId FROM tblPageEntity e WHERE e.pageGuid = p_guid;
$$;

CREATE OR REPLACE FUNCTION spGetPageEntities(p_type integer DEFAULT NULL)
RETURNS TABLE (pageGuid uuid, id integer, entityType integer, siteId integer) LANGUAGE sql AS $$
    SELECT e.pageGuid, e.id, e.entityType, e.siteId FROM tblPageEntity e
    WHERE p_type IS NULL OR e.entityType = p_type ORDER BY e.id;
$$;

CREATE OR REPLACE FUNCTION spAddPageEntity(p_guid uuid, p_type integer, p_site integer)
RETURNS integer LANGUAGE sql AS $$
    INSERT INTO tblPageEntity (pageGuid, entityType, siteId) VALUES (p_guid, p_type, p_site) RETURNING id;
$$;

CREATE OR REPLACE FUNCTION spUpdatePageEntity(p_id integer, p_type integer, p_site integer)
RETURNS integer LANGUAGE sql AS $$
    UPDATE tblPageEntity SET entityType = p_type, siteId = p_site WHERE id = p_id RETURNING id;
$$;

CREATE OR REPLACE FUNCTION spRemovePageEntity(p_id integer)
RETURNS void LANGUAGE sql AS $$
    DELETE FROM tblPageEntity WHERE id = p_id;
$$;
