-- Procedimentos de tabelas de referência, listas, valores por omissão, relatórios e listagens.
USE inscricoes;
SET NAMES utf8mb4;

DELIMITER //

DELIMITER ;
