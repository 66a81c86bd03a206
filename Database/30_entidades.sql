-- Procedimentos de entidades, contas e alterações de dados.
USE inscricoes;
SET NAMES utf8mb4;

DELIMITER //

DELIMITER ;
