-- Procedimentos de planos de exames, fases, sessões, júris, regras e resultados.
USE inscricoes;
SET NAMES utf8mb4;

DELIMITER //

DELIMITER ;
