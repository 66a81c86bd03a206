-- Procedimentos de autos de infracção.
USE inscricoes;
SET NAMES utf8mb4;

DELIMITER //

DELIMITER ;
