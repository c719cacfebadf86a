CREATE TABLE config (name TEXT, content TEXT);
INSERT INTO config VALUES ('host', '127.0.0.1');
INSERT INTO config VALUES ('port', '11211');
