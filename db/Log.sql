-- The log table that DBLogger writes: one column per parameter DBLoggerFA can be given.
CREATE TABLE IF NOT EXISTS Log (
    Id        CHAR(36)      NOT NULL PRIMARY KEY,
    Level     INT           NOT NULL,
    DateTime  DATETIME      NOT NULL,
    Logger    VARCHAR(255)  NOT NULL,
    UserId    VARCHAR(255)  NULL,
    Message   VARCHAR(4000) NOT NULL,
    Exception VARCHAR(4000) NOT NULL
);
