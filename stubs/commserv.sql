-- Stand-in for the backend's database: only the three tables this server reads, with a few sample
-- rows. Make it with: sqlite3 src/commserv.db < stubs/commserv.sql
CREATE TABLE Session (token TEXT PRIMARY KEY, sessionId TEXT NOT NULL, userId INTEGER NOT NULL, timeZone TEXT);
CREATE TABLE Credential (id INTEGER PRIMARY KEY, userId INTEGER NOT NULL, login TEXT, password TEXT, domain TEXT);
CREATE TABLE Entity (guid TEXT PRIMARY KEY COLLATE NOCASE, id INTEGER NOT NULL);

INSERT INTO Session VALUES
    ('alice-token', '5b0f2c1e-8d7a-4c39-9e61-2f4a7b3c9d10', 1, 'UTC'),
    ('bob-token', 'c3e9a4d2-1f6b-4a8e-b5c7-9d0e2f1a3b64', 2, 'Europe/Paris');

INSERT INTO Credential VALUES
    (10, 1, 'alice-cm', 'alice-secret', 'CORP'),
    (20, 2, 'bob-cm', 'bob-secret', 'CORP');

INSERT INTO Entity VALUES
    ('8a2d6f3b-4c1e-4b9a-a7d5-0e3f9c2b1a68', 101),
    ('e4b7c9a1-2d3f-4e5a-8b6c-7d9e0f1a2b35', 102);
