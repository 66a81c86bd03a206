-- Procedimentos de resultados de exames, júris das sessões e regras de permissão de exame.
USE inscricoes;
SET NAMES utf8mb4 COLLATE utf8mb4_unicode_ci;

DELIMITER //

-- ---------------------------------------------------------------------------------------------
-- Resultados (ResultadoExamesFactory). Os filtros NULL ou <= 0 (resultados: NULL, '' ou '-1')
-- não filtram. As listas deixam de fora inscrições/itens cancelados; @IDInscricaoExames dá só essa linha.
-- ---------------------------------------------------------------------------------------------
DROP PROCEDURE IF EXISTS RES_ListaResultados //
CREATE PROCEDURE RES_ListaResultados(IN p_IDInscricaoExames BIGINT, IN p_IDPlanoExame INT, IN p_IDDistrito INT, IN p_Ano INT,
    IN p_IDEpoca INT, IN p_IDChamada INT, IN p_NSessao INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT,
    IN p_ResultadoTeorico VARCHAR(10), IN p_ResultadoPratico VARCHAR(10))
BEGIN
    SELECT ii.IDInscricaoExames, ii.IDInscricao, i.RefInscricaoNum AS RefInscricao, i.IDEntidadeUtente AS IDEntidade, e.NomeEntidade,
           e.NContribuinte, e.NDocDI, e.DtNascimento, e.MoradaP AS Morada, e.LocalidadeP AS Localidade, i.SabeLer,
           pe.IDPlanoExame, pe.Ano, pe.IDEpoca, ep.Texto AS Epoca, pe.IDChamada, ch.Texto AS Chamada, pe.IDTipoExame, te.Descricao AS TipoExame,
           pe.IDTipoProva, tp.Descricao AS TipoProva, pe.IDDistrito, dx.Descricao AS Distrito, pe.NumeroSessao, pe.LocalExame, pe.MoradaExame,
           pe.DataHoraExame, ii.NumeroConvocatoria, ii.RespostasCertas, ii.RespostasErradas, ii.Falta, ii.ResultadoTeorico, ii.ResultadoPratico,
           ii.ObservacoesResultado AS Observacoes, ii.DataResultado, ii.ResultadoConfirmado, ii.DataConfirmacao, ii.IDStatus, st.Texto AS Estado, pe.Status AS StatusSessao
    FROM InscricoesItems ii
    JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao
    JOIN PlanoExame pe ON pe.IDPlanoExame = ii.IDPlanoExame
    LEFT JOIN Entidades e ON e.IDEntidade = i.IDEntidadeUtente
    LEFT JOIN DivisaoAdministrativa dx ON dx.IDDivisaoAdministrativa = pe.IDDistrito
    LEFT JOIN DropDowns ep ON ep.TipoDados = 13 AND ep.ID = pe.IDEpoca
    LEFT JOIN DropDowns ch ON ch.TipoDados = 14 AND ch.ID = pe.IDChamada
    LEFT JOIN DropDowns st ON st.TipoDados = 71 AND st.ID = ii.IDStatus
    LEFT JOIN TiposExame te ON te.IDTipoExame = pe.IDTipoExame
    LEFT JOIN TiposProva tp ON tp.IDTipoProva = pe.IDTipoProva
    WHERE IF(p_IDInscricaoExames IS NULL, i.IDStatus <> 4 AND ii.IDStatus <> 5, ii.IDInscricaoExames = p_IDInscricaoExames)
      AND (IFNULL(p_IDPlanoExame, 0) <= 0 OR pe.IDPlanoExame = p_IDPlanoExame)
      AND (IFNULL(p_IDDistrito, 0) <= 0 OR pe.IDDistrito = p_IDDistrito)
      AND (IFNULL(p_Ano, 0) <= 0 OR pe.Ano = p_Ano)
      AND (IFNULL(p_IDEpoca, 0) <= 0 OR pe.IDEpoca = p_IDEpoca)
      AND (IFNULL(p_IDChamada, 0) <= 0 OR pe.IDChamada = p_IDChamada)
      AND (IFNULL(p_NSessao, 0) <= 0 OR pe.NumeroSessao = p_NSessao)
      AND (IFNULL(p_IDTipoExame, 0) <= 0 OR pe.IDTipoExame = p_IDTipoExame)
      AND (IFNULL(p_IDTipoProva, 0) <= 0 OR pe.IDTipoProva = p_IDTipoProva)
      AND (IFNULL(p_ResultadoTeorico, '-1') IN ('', '-1') OR ii.ResultadoTeorico = p_ResultadoTeorico)
      AND (IFNULL(p_ResultadoPratico, '-1') IN ('', '-1') OR ii.ResultadoPratico = p_ResultadoPratico)
    ORDER BY pe.DataHoraExame, pe.IDPlanoExame, e.NomeEntidade, ii.IDInscricaoExames;
END //

DROP PROCEDURE IF EXISTS GEC_SELECT_ResultadoExames //
CREATE PROCEDURE GEC_SELECT_ResultadoExames(IN p_IDDistrito INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDChamada INT, IN p_NSessao INT,
    IN p_IDTipoExame INT, IN p_IDTipoProva INT)
BEGIN
    CALL RES_ListaResultados(NULL, NULL, p_IDDistrito, p_Ano, p_IDEpoca, p_IDChamada, p_NSessao, p_IDTipoExame, p_IDTipoProva, NULL, NULL);
END //

DROP PROCEDURE IF EXISTS GEC_SELECT_EX_ResultadoExames //
CREATE PROCEDURE GEC_SELECT_EX_ResultadoExames(IN p_IDDistrito INT, IN p_Ano INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT, IN p_IDEpoca INT,
    IN p_IDPlanoExame INT)
BEGIN
    CALL RES_ListaResultados(NULL, p_IDPlanoExame, p_IDDistrito, p_Ano, p_IDEpoca, NULL, NULL, p_IDTipoExame, p_IDTipoProva, NULL, NULL);
END //

DROP PROCEDURE IF EXISTS GEC_SELECT_ExameInscricao //
CREATE PROCEDURE GEC_SELECT_ExameInscricao(IN p_IDInscricaoExames BIGINT)
BEGIN
    CALL RES_ListaResultados(IFNULL(p_IDInscricaoExames, -1), NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL);
END //

DROP PROCEDURE IF EXISTS EX_GEC_SELECT_ExameInscricao //
CREATE PROCEDURE EX_GEC_SELECT_ExameInscricao(IN p_IDInscricaoExames BIGINT)
BEGIN
    CALL RES_ListaResultados(IFNULL(p_IDInscricaoExames, -1), NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL);
END //

-- Regista o resultado de um candidato (as contagens chegam NULL quando não dadas ou em falta; quem faltou
-- fica sem resultados) e a sessão planeada passa a realizada; um resultado já confirmado não se altera.
DROP PROCEDURE IF EXISTS RES_ActualizaResultado //
CREATE PROCEDURE RES_ActualizaResultado(IN p_IDInscricaoExames BIGINT, IN p_RespostasCertas INT, IN p_RespostasErradas INT, IN p_Falta TINYINT,
    IN p_ResultadoTeorico VARCHAR(10), IN p_ResultadoPratico VARCHAR(10), IN p_Observacoes VARCHAR(1000))
BEGIN
    DECLARE v_Confirmado INT;
    SELECT ResultadoConfirmado INTO v_Confirmado FROM InscricoesItems WHERE IDInscricaoExames = p_IDInscricaoExames;
    IF v_Confirmado IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A inscrição no exame não existe.';
    ELSEIF v_Confirmado = 1 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Os resultados desta inscrição já foram confirmados.';
    END IF;
    UPDATE InscricoesItems
    SET RespostasCertas = p_RespostasCertas, RespostasErradas = p_RespostasErradas, Falta = IFNULL(p_Falta, 0),
        ResultadoTeorico = IF(p_Falta = 1, NULL, NULLIF(NULLIF(UPPER(TRIM(p_ResultadoTeorico)), ''), '-1')),
        ResultadoPratico = IF(p_Falta = 1, NULL, NULLIF(NULLIF(UPPER(TRIM(p_ResultadoPratico)), ''), '-1')),
        ObservacoesResultado = p_Observacoes, DataResultado = NOW()
    WHERE IDInscricaoExames = p_IDInscricaoExames;
    UPDATE PlanoExame pe JOIN InscricoesItems ii ON ii.IDPlanoExame = pe.IDPlanoExame
    SET pe.Status = 2 WHERE ii.IDInscricaoExames = p_IDInscricaoExames AND pe.Status = 1;
END //

DROP PROCEDURE IF EXISTS GEC_UPDATE_ExameInscricao //
CREATE PROCEDURE GEC_UPDATE_ExameInscricao(IN p_IDInscricaoExames BIGINT, IN p_RespostasCertas INT, IN p_RespostasErradas INT, IN p_Falta TINYINT,
    IN p_ResultadoTeorico VARCHAR(10), IN p_ResultadoPratico VARCHAR(10), IN p_Observacoes VARCHAR(1000))
BEGIN
    CALL RES_ActualizaResultado(p_IDInscricaoExames, p_RespostasCertas, p_RespostasErradas, p_Falta, p_ResultadoTeorico, p_ResultadoPratico, p_Observacoes);
END //

DROP PROCEDURE IF EXISTS EX_GEC_UPDATE_ExameInscricao //
CREATE PROCEDURE EX_GEC_UPDATE_ExameInscricao(IN p_IDInscricaoExames BIGINT, IN p_RespostasCertas INT, IN p_RespostasErradas INT, IN p_Falta TINYINT,
    IN p_ResultadoTeorico VARCHAR(10), IN p_ResultadoPratico VARCHAR(10), IN p_Observacoes VARCHAR(1000))
BEGIN
    CALL RES_ActualizaResultado(p_IDInscricaoExames, p_RespostasCertas, p_RespostasErradas, p_Falta, p_ResultadoTeorico, p_ResultadoPratico, p_Observacoes);
END //

-- Sessões com resultados lançados e ainda por confirmar (@IDPlanoExame <= 0: todas), com as contagens.
DROP PROCEDURE IF EXISTS SessoesParaConfirmar //
CREATE PROCEDURE SessoesParaConfirmar(IN p_IDPlanoExame INT)
BEGIN
    SELECT pe.IDPlanoExame, pe.IDPlanoNacionalExames, pe.Ano, pe.IDEpoca, ep.Texto AS Epoca, pe.IDChamada, ch.Texto AS Chamada,
           pe.IDTipoExame, te.Descricao AS TipoExame, pe.IDTipoProva, tp.Descricao AS TipoProva, pe.IDDistrito, dx.Descricao AS Distrito,
           pe.NumeroSessao, pe.LocalExame, pe.DataHoraExame, CAST(COUNT(*) AS INT) AS Candidatos,
           CAST(SUM(ii.Falta = 0 AND COALESCE(ii.ResultadoTeorico, ii.ResultadoPratico) IS NULL) AS INT) AS SemResultado,
           CAST(SUM(ii.Falta = 0 AND 'R' NOT IN (IFNULL(ii.ResultadoTeorico, ''), IFNULL(ii.ResultadoPratico, ''))
               AND COALESCE(ii.ResultadoTeorico, ii.ResultadoPratico) IS NOT NULL) AS INT) AS Aprovados,
           CAST(SUM(ii.Falta = 0 AND 'R' IN (IFNULL(ii.ResultadoTeorico, ''), IFNULL(ii.ResultadoPratico, ''))) AS INT) AS Reprovados,
           CAST(SUM(ii.Falta = 1) AS INT) AS Faltas, pe.Status AS StatusSessao
    FROM PlanoExame pe
    JOIN InscricoesItems ii ON ii.IDPlanoExame = pe.IDPlanoExame AND ii.IDStatus <> 5 AND ii.ResultadoConfirmado = 0
    JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao AND i.IDStatus <> 4
    LEFT JOIN DivisaoAdministrativa dx ON dx.IDDivisaoAdministrativa = pe.IDDistrito
    LEFT JOIN DropDowns ep ON ep.TipoDados = 13 AND ep.ID = pe.IDEpoca
    LEFT JOIN DropDowns ch ON ch.TipoDados = 14 AND ch.ID = pe.IDChamada
    LEFT JOIN TiposExame te ON te.IDTipoExame = pe.IDTipoExame
    LEFT JOIN TiposProva tp ON tp.IDTipoProva = pe.IDTipoProva
    WHERE pe.Status NOT IN (0, 3) AND (IFNULL(p_IDPlanoExame, 0) <= 0 OR pe.IDPlanoExame = p_IDPlanoExame)
    GROUP BY pe.IDPlanoExame
    HAVING SUM(ii.DataResultado IS NOT NULL) > 0
    ORDER BY pe.DataHoraExame, pe.IDPlanoExame;
END //

DROP PROCEDURE IF EXISTS EX_SessoesParaConfirmar //
CREATE PROCEDURE EX_SessoesParaConfirmar(IN p_IDPlanoExame INT)
BEGIN
    CALL SessoesParaConfirmar(p_IDPlanoExame);
END //

-- Candidatos de uma pauta: os das sessões do distrito/ano/época/chamada/exame com os resultados dados.
DROP PROCEDURE IF EXISTS GEC_SELECT_ResultadoExamesListCandidatos //
CREATE PROCEDURE GEC_SELECT_ResultadoExamesListCandidatos(IN p_Distrito INT, IN p_Ano INT, IN p_Epoca INT, IN p_Chamada INT, IN p_TipoExame INT,
    IN p_ResultadoPratico VARCHAR(10), IN p_ResultadoTeorico VARCHAR(10))
BEGIN
    CALL RES_ListaResultados(NULL, NULL, p_Distrito, p_Ano, p_Epoca, p_Chamada, NULL, p_TipoExame, NULL, p_ResultadoTeorico, p_ResultadoPratico);
END //

DROP PROCEDURE IF EXISTS EX_GEC_SELECT_ResultadoExamesListCandidatos //
CREATE PROCEDURE EX_GEC_SELECT_ResultadoExamesListCandidatos(IN p_Distrito INT, IN p_Ano INT, IN p_Epoca INT, IN p_TipoExame INT,
    IN p_ResultadoPratico VARCHAR(10), IN p_ResultadoTeorico VARCHAR(10))
BEGIN
    CALL RES_ListaResultados(NULL, NULL, p_Distrito, p_Ano, p_Epoca, NULL, NULL, p_TipoExame, NULL, p_ResultadoTeorico, p_ResultadoPratico);
END //

-- ---------------------------------------------------------------------------------------------
-- Júris das sessões (PlanosExamesInscricoesJuriFactory, PlanosExamesInscricoesFactory). Uma sessão
-- tem um só presidente: marcar um membro como presidente desmarca os outros.
-- ---------------------------------------------------------------------------------------------
DROP PROCEDURE IF EXISTS JUR_GravaMembro //
CREATE PROCEDURE JUR_GravaMembro(INOUT p_IDPlanoExameJuri INT, IN p_IDPlanoExame INT, IN p_NomeJuri VARCHAR(100), IN p_IDEntidadeRepresentante INT,
    IN p_EntidadeRepresentante VARCHAR(100), IN p_Presente TINYINT, IN p_Presidente TINYINT, IN p_IDUser BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A sessão de exame não existe.';
    END IF;
    IF IFNULL(p_IDPlanoExameJuri, 0) <= 0 THEN
        INSERT INTO PlanosExamesInscricoesJuri (IDPlanoExame, NomeJuri, IDEntidadeRepresentante, EntidadeRepresentante, Presente, Presidente, IDUser, LastUpdate)
        VALUES (p_IDPlanoExame, p_NomeJuri, p_IDEntidadeRepresentante, p_EntidadeRepresentante, IFNULL(p_Presente, 0), IFNULL(p_Presidente, 0), p_IDUser, NOW());
        SET p_IDPlanoExameJuri = LAST_INSERT_ID();
    ELSE
        UPDATE PlanosExamesInscricoesJuri
        SET IDPlanoExame = p_IDPlanoExame, NomeJuri = p_NomeJuri, IDEntidadeRepresentante = p_IDEntidadeRepresentante,
            EntidadeRepresentante = p_EntidadeRepresentante, Presente = IFNULL(p_Presente, 0), Presidente = IFNULL(p_Presidente, 0),
            IDUser = p_IDUser, LastUpdate = NOW()
        WHERE IDPlanoExameJuri = p_IDPlanoExameJuri;
    END IF;
    IF p_Presidente = 1 THEN
        UPDATE PlanosExamesInscricoesJuri SET Presidente = 0, LastUpdate = NOW()
        WHERE IDPlanoExame = p_IDPlanoExame AND IDPlanoExameJuri <> p_IDPlanoExameJuri AND Presidente = 1;
    END IF;
END //

DROP PROCEDURE IF EXISTS GEC_Save_PlanosExamesInscricoesJuri //
CREATE PROCEDURE GEC_Save_PlanosExamesInscricoesJuri(IN p_IDPlanoExameJuri INT, IN p_IDPlanoExame INT, IN p_NomeJuri VARCHAR(100),
    IN p_IDEntidadeRepresentante INT, IN p_EntidadeRepresentante VARCHAR(100), IN p_Presente TINYINT, IN p_Presidente TINYINT, IN p_IDUser BIGINT)
BEGIN
    DECLARE v_ID INT DEFAULT p_IDPlanoExameJuri;
    CALL JUR_GravaMembro(v_ID, p_IDPlanoExame, p_NomeJuri, p_IDEntidadeRepresentante, p_EntidadeRepresentante, p_Presente, p_Presidente, p_IDUser);
END //

DROP PROCEDURE IF EXISTS GEC_Select_PlanosExamesInscricoesJuri //
CREATE PROCEDURE GEC_Select_PlanosExamesInscricoesJuri(IN p_IDPlanoExame INT)
BEGIN
    SELECT IDPlanoExameJuri, IDPlanoExame, NomeJuri, IDEntidadeRepresentante, EntidadeRepresentante, Presente, Presidente, IDUser, LastUpdate
    FROM PlanosExamesInscricoesJuri
    WHERE IDPlanoExame = p_IDPlanoExame
    ORDER BY Presidente DESC, NomeJuri, IDPlanoExameJuri;
END //

DROP PROCEDURE IF EXISTS GEC_SELECT_ExamesInscricoesJuri //
CREATE PROCEDURE GEC_SELECT_ExamesInscricoesJuri(IN p_IDPlanoExame INT)
BEGIN
    CALL GEC_Select_PlanosExamesInscricoesJuri(p_IDPlanoExame);
END //

DROP PROCEDURE IF EXISTS GEC_Delete_PlanosExamesInscricoesJuri //
CREATE PROCEDURE GEC_Delete_PlanosExamesInscricoesJuri(IN p_IDPlanoExameJuri INT)
BEGIN
    DELETE FROM PlanosExamesInscricoesJuri WHERE IDPlanoExameJuri = p_IDPlanoExameJuri;
END //

-- Júri pela grelha (SqlDataSource) e por PlanosExamesInscricoesFactory.ActualizarExamesInscricoesJuri:
-- @TipoAccao 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar (como nas tabelas de referência).
DROP PROCEDURE IF EXISTS GEC_INSERT_ExamesInscricoesJuri //
CREATE PROCEDURE GEC_INSERT_ExamesInscricoesJuri(IN p_IDPlanoExameJuri INT, IN p_IDPlanoExame INT, IN p_NomeJuri VARCHAR(100),
    IN p_EntidadeRepresentante VARCHAR(100), IN p_Presente TINYINT, IN p_Presidente TINYINT, IN p_IDUser BIGINT, IN p_TipoAccao INT)
BEGIN
    DECLARE v_ID INT DEFAULT NULL;
    DECLARE v_IDEntidade INT DEFAULT NULL;
    IF p_TipoAccao = 1 THEN
        CALL GEC_Select_PlanosExamesInscricoesJuri(p_IDPlanoExame);
    ELSEIF p_TipoAccao IN (2, 3) THEN
        IF p_TipoAccao = 3 THEN
            SELECT IDPlanoExameJuri, IDEntidadeRepresentante INTO v_ID, v_IDEntidade FROM PlanosExamesInscricoesJuri WHERE IDPlanoExameJuri = p_IDPlanoExameJuri;
            IF v_ID IS NULL THEN
                SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O membro do júri não existe.';
            END IF;
        END IF;
        CALL JUR_GravaMembro(v_ID, p_IDPlanoExame, p_NomeJuri, v_IDEntidade, p_EntidadeRepresentante, p_Presente, p_Presidente, p_IDUser);
    ELSEIF p_TipoAccao = 4 THEN
        DELETE FROM PlanosExamesInscricoesJuri WHERE IDPlanoExameJuri = p_IDPlanoExameJuri;
    ELSE
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'TipoAccao desconhecido: 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar.';
    END IF;
END //

-- ---------------------------------------------------------------------------------------------
-- Regras de permissão de exame (RegrasFactory; Functions.GetConfigExamePermissao lê por @IDConfiguracao).
-- As listas XML trazem os ids dos tipos de exame/prova como texto dos elementos, por exemplo
-- <TiposExame><IDTipoExame>1</IDTipoExame><IDTipoExame>11</IDTipoExame></TiposExame>.
-- ---------------------------------------------------------------------------------------------
DROP PROCEDURE IF EXISTS GEC_SELECT_ConfigExamePermissao //
CREATE PROCEDURE GEC_SELECT_ConfigExamePermissao(IN p_IDConfiguracao INT, IN p_IDEpoca INT, IN p_IDTipoProva INT, IN p_IDChamada INT, IN p_IDTipoExame INT)
BEGIN
    SELECT c.IDConfiguracao, c.IDEpoca, ep.Texto AS Epoca, c.IDTipoProva, tp.Descricao AS TipoProva, c.IDChamada, ch.Texto AS Chamada,
           c.IDTipoExame, te.Descricao AS TipoExame, c.CartaValida, c.TeoricaAprovado, c.PraticaAprovado, c.SabeLer,
           (SELECT GROUP_CONCAT(t.IDTipo ORDER BY t.IDTipo) FROM ConfigExamePermissaoTipos t WHERE t.IDConfiguracao = c.IDConfiguracao AND t.TipoLista = 'E') AS TiposExame,
           (SELECT GROUP_CONCAT(t.IDTipo ORDER BY t.IDTipo) FROM ConfigExamePermissaoTipos t WHERE t.IDConfiguracao = c.IDConfiguracao AND t.TipoLista = 'P') AS TiposProva,
           c.IDUser, c.DataRegisto
    FROM ConfigExamePermissao c
    LEFT JOIN DropDowns ep ON ep.TipoDados = 13 AND ep.ID = c.IDEpoca
    LEFT JOIN DropDowns ch ON ch.TipoDados = 14 AND ch.ID = c.IDChamada
    LEFT JOIN TiposExame te ON te.IDTipoExame = c.IDTipoExame
    LEFT JOIN TiposProva tp ON tp.IDTipoProva = c.IDTipoProva
    WHERE (p_IDConfiguracao IS NOT NULL AND c.IDConfiguracao = p_IDConfiguracao)
       OR (p_IDConfiguracao IS NULL AND c.IDEpoca = p_IDEpoca AND c.IDTipoProva = p_IDTipoProva AND c.IDChamada = p_IDChamada AND c.IDTipoExame = p_IDTipoExame);
END //

-- Guarda os ids (texto dos elementos do XML) na lista @TipoLista da configuração.
DROP PROCEDURE IF EXISTS REG_GravaListaTipos //
CREATE PROCEDURE REG_GravaListaTipos(IN p_IDConfiguracao INT, IN p_TipoLista CHAR(1), IN p_XML LONGTEXT)
BEGIN
    DECLARE v_Ids TEXT DEFAULT TRIM(REGEXP_REPLACE(IFNULL(ExtractValue(p_XML, '//*'), ''), '\\s+', ' '));
    DECLARE v_Id VARCHAR(50);
    DECLARE i INT DEFAULT 1;
    DELETE FROM ConfigExamePermissaoTipos WHERE IDConfiguracao = p_IDConfiguracao AND TipoLista = p_TipoLista;
    WHILE v_Ids <> '' AND i <= LENGTH(v_Ids) - LENGTH(REPLACE(v_Ids, ' ', '')) + 1 DO
        SET v_Id = SUBSTRING_INDEX(SUBSTRING_INDEX(v_Ids, ' ', i), ' ', -1);
        IF v_Id REGEXP '^[0-9]+$' THEN
            INSERT IGNORE INTO ConfigExamePermissaoTipos (IDConfiguracao, TipoLista, IDTipo) VALUES (p_IDConfiguracao, p_TipoLista, v_Id);
        END IF;
        SET i = i + 1;
    END WHILE;
END //

DROP PROCEDURE IF EXISTS GEC_INSERT_ConfigExamePermissao //
CREATE PROCEDURE GEC_INSERT_ConfigExamePermissao(IN p_IDEpoca INT, IN p_IDTipoProva INT, IN p_IDChamada INT, IN p_IDTipoExame INT,
    IN p_CartaValida TINYINT, IN p_TeoricaAprovado TINYINT, IN p_PraticaAprovado TINYINT, IN p_SabeLer TINYINT, IN p_UserID BIGINT,
    IN p_XMLTipoExame LONGTEXT, IN p_XMLTipoProva LONGTEXT)
BEGIN
    DECLARE v_ID INT;
    INSERT INTO ConfigExamePermissao (IDEpoca, IDTipoProva, IDChamada, IDTipoExame, CartaValida, TeoricaAprovado, PraticaAprovado, SabeLer, IDUser, DataRegisto)
    VALUES (p_IDEpoca, p_IDTipoProva, p_IDChamada, p_IDTipoExame, IFNULL(p_CartaValida, 0), IFNULL(p_TeoricaAprovado, 0),
            IFNULL(p_PraticaAprovado, 0), IFNULL(p_SabeLer, 0), p_UserID, NOW())
    ON DUPLICATE KEY UPDATE CartaValida = VALUES(CartaValida), TeoricaAprovado = VALUES(TeoricaAprovado), PraticaAprovado = VALUES(PraticaAprovado),
        SabeLer = VALUES(SabeLer), IDUser = VALUES(IDUser), DataRegisto = NOW();
    SELECT IDConfiguracao INTO v_ID FROM ConfigExamePermissao
    WHERE IDEpoca = p_IDEpoca AND IDTipoProva = p_IDTipoProva AND IDChamada = p_IDChamada AND IDTipoExame = p_IDTipoExame;
    CALL REG_GravaListaTipos(v_ID, 'E', p_XMLTipoExame);
    CALL REG_GravaListaTipos(v_ID, 'P', p_XMLTipoProva);
END //

DELIMITER ;
