-- Procedimentos de requerimentos, cartas de caçador e ofícios.
USE inscricoes;
SET NAMES utf8mb4;

DELIMITER //

DELIMITER ;
