-- Procedimentos da moldura dos ecrãs com login (Layout.aspx): navegação permitida ao utilizador.
USE inscricoes;
SET NAMES utf8mb4;

DELIMITER //

-- Códigos de navegação (coluna P) da conta e dos grupos a que pertence.
DROP PROCEDURE IF EXISTS ATD_GetUserNavigation //
CREATE PROCEDURE ATD_GetUserNavigation(IN p_IDAccount INT)
BEGIN
    SELECT DISTINCT n.P
    FROM AdminNavigationGranted n
    WHERE n.IDAccount = p_IDAccount
       OR n.IDAccount IN (SELECT g.IDGroup FROM AdminAccountGroup g WHERE g.IDAccount = p_IDAccount)
    ORDER BY n.P;
END //

DELIMITER ;
