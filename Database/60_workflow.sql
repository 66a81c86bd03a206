-- Procedimentos de workflow e tickets.
USE inscricoes;
SET NAMES utf8mb4;

DELIMITER //

DELIMITER ;
