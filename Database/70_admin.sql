-- Procedimentos de backoffice (Admin).
USE inscricoes;
SET NAMES utf8mb4;

DELIMITER //

DELIMITER ;
