-- The schema of a Bibles\<version>.bible database, in Jet 4.0 SQL: the README says how a
-- database is made from it on Windows. One row a verse.

CREATE TABLE BibleTable (
    Book SMALLINT NOT NULL,
    BookTitle TEXT(50) NOT NULL,
    Chapter SMALLINT NOT NULL,
    Verse SMALLINT NOT NULL,
    TextData MEMO NOT NULL
);

CREATE INDEX BookChapterVerse ON BibleTable (Book, Chapter, Verse);
