-- Tables of LicenseDirectManager (MariaDB / MySQL), on this machine.
-- The connection string is the appSettings key "LicenseDBConnection" (MySQLDBOption).
-- Run: mysql -u root < license_schema.sql
CREATE DATABASE IF NOT EXISTS jalvatia_license CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'jalvatia'@'localhost' IDENTIFIED BY 'jalvatia';
CREATE USER IF NOT EXISTS 'jalvatia'@'127.0.0.1' IDENTIFIED BY 'jalvatia';
GRANT SELECT, INSERT, UPDATE, DELETE ON jalvatia_license.* TO 'jalvatia'@'localhost';
GRANT SELECT, INSERT, UPDATE, DELETE ON jalvatia_license.* TO 'jalvatia'@'127.0.0.1';
USE jalvatia_license;

CREATE TABLE IF NOT EXISTS carlouser (
    UserID INT AUTO_INCREMENT PRIMARY KEY,
    Email VARCHAR(255) NOT NULL UNIQUE,
    name VARCHAR(100) NOT NULL,
    CName VARCHAR(100),
    PW VARCHAR(255) NOT NULL,
    VerificationCode VARCHAR(20),
    isVerified BOOLEAN NOT NULL DEFAULT FALSE,
    CreatedAt DATETIME,
    LastIP VARCHAR(45),
    isConnected BOOLEAN NOT NULL DEFAULT FALSE,
    LastConnectedAt DATETIME,
    LastMac VARCHAR(64)
);

CREATE TABLE IF NOT EXISTS carlolicense (
    LicenseID INT AUTO_INCREMENT PRIMARY KEY,
    LcType VARCHAR(20) NOT NULL,
    LcCode VARCHAR(64) NOT NULL,
    UserID INT NOT NULL,
    IsActive BOOLEAN NOT NULL DEFAULT TRUE,
    LcEndTime DATETIME NOT NULL,
    FOREIGN KEY (UserID) REFERENCES carlouser(UserID)
);

CREATE TABLE IF NOT EXISTS licenselog (
    LogID INT AUTO_INCREMENT PRIMARY KEY,
    apiname VARCHAR(50) NOT NULL,
    context VARCHAR(255),
    ip VARCHAR(45),
    datetime DATETIME NOT NULL
);
