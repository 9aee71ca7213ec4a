CREATE TABLE UserSMSTable (usSenderPhone TEXT, usSMSText TEXT, usComputerName TEXT, usTimeStamp TEXT);
