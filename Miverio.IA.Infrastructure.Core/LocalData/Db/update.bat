@echo off
rem The program applies update.sql to BrainMap.db itself when it opens the database.
