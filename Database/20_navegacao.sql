-- Procedimentos da navegação: menus permitidos ao utilizador (Layout.aspx), navegação e permissões dos grupos,
-- direito de deferir um requerimento e parâmetros da aplicação.
USE inscricoes;
SET NAMES utf8mb4 COLLATE utf8mb4_unicode_ci;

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

-- Navegação da aplicação: toda (sem p_TipoMenu), ou um nível (1 áreas, 2 grupos, 3 itens) sob p_ParentID.
DROP PROCEDURE IF EXISTS APP_GetNavegacao //
CREATE PROCEDURE APP_GetNavegacao(IN p_TipoMenu INT, IN p_ParentID INT)
BEGIN
    SELECT n.ID, n.Descricao, n.TipoMenu, n.ParentID, n.Ctrl, n.Ordem
    FROM Navegacao n
    WHERE (p_TipoMenu IS NULL OR n.TipoMenu = p_TipoMenu)
      AND (p_ParentID IS NULL OR n.ParentID = p_ParentID)
    ORDER BY n.TipoMenu, n.ParentID, n.Ordem, n.ID;
END //

-- Acessos de menu: cada grupo e cada entrada da navegação, com Acesso = 1 se o grupo a tem.
DROP PROCEDURE IF EXISTS APP_GetNavegacaoPermissoes //
CREATE PROCEDURE APP_GetNavegacaoPermissoes()
BEGIN
    SELECT g.IDAccount AS IDGrupo, g.Account AS Grupo, n.ID AS P, n.Descricao, n.TipoMenu,
           (ng.P IS NOT NULL) AS Acesso
    FROM AdminAccount g
    CROSS JOIN Navegacao n
    LEFT JOIN AdminNavigationGranted ng ON ng.IDAccount = g.IDAccount AND ng.P = n.ID
    WHERE g.IsGroup = 1
    ORDER BY g.IDAccount, n.ID;
END //

-- Escreve permissões de grupos: <ROOT><PS><G>grupo</G><P>código</P><A>1|0</A></PS>...</ROOT>.
DROP PROCEDURE IF EXISTS ATD_EscrevePermissoesGrupo //
CREATE PROCEDURE ATD_EscrevePermissoesGrupo(IN p_Xml LONGTEXT)
BEGIN
    DECLARE v_N INT;
    DECLARE v_I INT DEFAULT 1;
    DECLARE v_G INT;
    DECLARE v_P INT;
    DECLARE v_A INT;
    SET v_N = ExtractValue(p_Xml, 'count(/ROOT/PS)');
    WHILE v_I <= v_N DO
        SET v_G = ExtractValue(p_Xml, CONCAT('/ROOT/PS[', v_I, ']/G'));
        SET v_P = ExtractValue(p_Xml, CONCAT('/ROOT/PS[', v_I, ']/P'));
        SET v_A = ExtractValue(p_Xml, CONCAT('/ROOT/PS[', v_I, ']/A'));
        IF NOT EXISTS (SELECT 1 FROM AdminAccount WHERE IDAccount = v_G AND IsGroup = 1) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Grupo inexistente.';
        END IF;
        IF v_A = 1 THEN
            INSERT IGNORE INTO AdminNavigationGranted (IDAccount, P) VALUES (v_G, v_P);
        ELSE
            DELETE FROM AdminNavigationGranted WHERE IDAccount = v_G AND P = v_P;
        END IF;
        SET v_I = v_I + 1;
    END WHILE;
END //

-- Códigos de navegação (coluna P) de um grupo.
DROP PROCEDURE IF EXISTS ATD_GetGroupNavigation //
CREATE PROCEDURE ATD_GetGroupNavigation(IN p_IDGrupo INT)
BEGIN
    SELECT n.P FROM AdminNavigationGranted n WHERE n.IDAccount = p_IDGrupo ORDER BY n.P;
END //

-- Direito de deferir um requerimento: pendente ou em análise, com pedido de workflow atribuído ao
-- utilizador ou, sem atribuição, num passo em que o utilizador ou um grupo seu pode escrever.
DROP PROCEDURE IF EXISTS REC_VerificaPermissoes //
CREATE PROCEDURE REC_VerificaPermissoes(IN p_IDReq BIGINT, IN p_IDUser INT)
BEGIN
    SELECT EXISTS (
        SELECT 1
        FROM Requerimentos r
        JOIN WFTipoEntidade t ON t.Descricao = 'Requerimento Carta'
        JOIN WFPedido w ON w.IDTipoEntidade = t.IDTipoEntidade AND w.IDEntidade = r.IDRequerimento
        WHERE r.IDRequerimento = p_IDReq AND r.IDStatus IN (1, 2)
          AND (w.IDAccountAtribuicao = p_IDUser
               OR (w.IDAccountAtribuicao IS NULL AND EXISTS (
                   SELECT 1 FROM WFPassoPermissao pp
                   WHERE pp.IDPasso = w.IDPassoActual AND pp.Escrever = 1
                     AND (pp.IDAccount = p_IDUser
                          OR pp.IDAccount IN (SELECT g.IDGroup FROM AdminAccountGroup g WHERE g.IDAccount = p_IDUser)))))
    ) AS Permissao;
END //

-- Parâmetros da aplicação (Utilidades.GetAppParams).
DROP PROCEDURE IF EXISTS SIGC_SELECT_AppParams //
CREATE PROCEDURE SIGC_SELECT_AppParams()
BEGIN
    SELECT p.CodParameter AS DataKey, p.ParameterValue AS DataValue
    FROM AdminParameter p
    WHERE p.ParameterValue IS NOT NULL
    ORDER BY p.CodParameter;
END //

DELIMITER ;
