-- Procedimentos de inscrições em exames e pagamentos.
USE inscricoes;
SET NAMES utf8mb4;

DELIMITER //

DELIMITER ;
