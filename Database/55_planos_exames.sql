-- Procedimentos de planos de exames, fases, sessões, júris, regras e resultados.
USE inscricoes;
SET NAMES utf8mb4 COLLATE utf8mb4_unicode_ci;

-- Fases com as descrições das listas (DropDowns 13 épocas, 14 chamadas, 8 fases).
CREATE OR REPLACE VIEW V_PlanosNacionaisExames AS
SELECT f.IDPlanoNacionalExames, f.Ano, f.IDEpoca, ep.Texto AS Epoca, f.IDChamada, ch.Texto AS Chamada, f.IDFase, fs.Texto AS Fase,
       CONCAT(f.Ano, ' - ', IFNULL(ep.Texto, f.IDEpoca), ' - ', IFNULL(ch.Texto, f.IDChamada), ' - ', IFNULL(fs.Texto, f.IDFase)) AS Descricao,
       f.DataInicio, f.DataFim, f.Status,
       CASE f.Status WHEN 0 THEN 'Planeado' WHEN 1 THEN 'Em curso' ELSE 'Concluído' END AS Estado,
       (SELECT COUNT(*) FROM PlanoExame pe WHERE pe.IDPlanoNacionalExames = f.IDPlanoNacionalExames) AS NumSessoes
FROM PlanosNacionaisExames f
LEFT JOIN DropDowns ep ON ep.TipoDados = 13 AND ep.ID = f.IDEpoca
LEFT JOIN DropDowns ch ON ch.TipoDados = 14 AND ch.ID = f.IDChamada
LEFT JOIN DropDowns fs ON fs.TipoDados = 8 AND fs.ID = f.IDFase;

-- Sessões (planos de exame) com as descrições e os inscritos activos (inscrição não cancelada).
CREATE OR REPLACE VIEW V_PlanosExamesSessoes AS
SELECT pe.IDPlanoExame, pe.IDPlanoNacionalExames, pe.Ano, pe.IDEpoca, ep.Texto AS Epoca, pe.IDChamada, ch.Texto AS Chamada,
       pe.IDTipoExame, te.Descricao AS TipoExame, pe.IDTipoProva, tp.Descricao AS TipoProva, pe.IDDistrito, ds.Texto AS Distrito,
       pe.NumeroSessao, pe.LocalExame, pe.MoradaExame, pe.DataHoraExame,
       DATE_FORMAT(pe.DataHoraExame, '%d-%m-%Y') AS DataExame, DATE_FORMAT(pe.DataHoraExame, '%H:%i') AS HoraExame,
       pe.Vagas AS NVagas, pe.Status,
       CASE pe.Status WHEN 0 THEN 'Anulada' WHEN 1 THEN 'Planeada' WHEN 2 THEN 'Realizada' ELSE 'Resultados confirmados' END AS Estado,
       CAST((SELECT COUNT(*) FROM InscricoesItems ii JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao
             WHERE ii.IDPlanoExame = pe.IDPlanoExame AND i.IDStatus IN (1, 2, 3) AND ii.IDStatus <> 5) AS INT) AS NumInscritos
FROM PlanoExame pe
LEFT JOIN TiposExame te ON te.IDTipoExame = pe.IDTipoExame
LEFT JOIN TiposProva tp ON tp.IDTipoProva = pe.IDTipoProva
LEFT JOIN DropDowns ep ON ep.TipoDados = 13 AND ep.ID = pe.IDEpoca
LEFT JOIN DropDowns ch ON ch.TipoDados = 14 AND ch.ID = pe.IDChamada
LEFT JOIN DropDowns ds ON ds.TipoDados = 1 AND ds.ID = pe.IDDistrito;

-- Candidatos activos de cada sessão, com a morada de residência e os resultados.
CREATE OR REPLACE VIEW V_PlanosExamesCandidatos AS
SELECT ii.IDInscricaoExames, ii.IDInscricao, ii.IDPlanoExame, i.RefInscricaoNum AS RefInscricao, i.IDEntidadeUtente AS IDEntidade,
       e.NomeEntidade, e.IDDI, di.Descricao AS DocumentoIdentificacao, e.NDocDI, e.NContribuinte, e.DtNascimento,
       e.MoradaP AS Morada, CONCAT(cp.CPostal1, '-', cp.CPostal2) AS CodigoPostal, COALESCE(cp.Descricao, e.LocalidadeP) AS Localidade,
       i.SabeLer, i.IDStatus AS IDStatusInscricao, i.IDNLiquidacao, ii.IDStatus, st.Texto AS Estado, ii.NumeroConvocatoria,
       ii.RespostasCertas, ii.RespostasErradas, ii.Falta, ii.ResultadoTeorico, ii.ResultadoPratico, ii.ObservacoesResultado AS Observacoes,
       ii.DataResultado, ii.ResultadoConfirmado, ii.DataConfirmacao
FROM InscricoesItems ii
JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao
JOIN Entidades e ON e.IDEntidade = i.IDEntidadeUtente
LEFT JOIN DocumentosIdentificacao di ON di.IDDI = e.IDDI
LEFT JOIN CodigosPostais cp ON cp.IDCodigoPostal = e.IDCodigoPostalP
LEFT JOIN DropDowns st ON st.TipoDados = 71 AND st.ID = ii.IDStatus
WHERE i.IDStatus IN (1, 2, 3) AND ii.IDStatus <> 5;

DELIMITER //

-- ---------------------------------------------------------------------------------------------
-- Fases (FasesCustomFactory). Um filtro inteiro NULL ou <= 0 não filtra.
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS GEC_SELECT_PlanosFasesProcesso_New //
CREATE PROCEDURE GEC_SELECT_PlanosFasesProcesso_New()
BEGIN
    SELECT * FROM V_PlanosNacionaisExames ORDER BY Ano DESC, IDEpoca, IDChamada, IDFase;
END //

-- Nova fase (sem p_IDPlanoNacionalExames: IDFase = a seguinte do ano/época/chamada) ou alteração;
-- numa alteração, DataFim e Status não enviados ficam como estão.
DROP PROCEDURE IF EXISTS GEC_SAVE_NovaFase_New //
CREATE PROCEDURE GEC_SAVE_NovaFase_New(IN p_IDPlanoNacionalExames INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDChamada INT,
                                       IN p_DataInicio DATETIME, IN p_DataFim DATETIME, IN p_UserName BIGINT, IN p_Status INT)
BEGIN
    IF p_IDPlanoNacionalExames IS NULL THEN
        INSERT INTO PlanosNacionaisExames (Ano, IDEpoca, IDChamada, IDFase, DataInicio, DataFim, Status, IDUser)
        SELECT p_Ano, p_IDEpoca, p_IDChamada, COALESCE(MAX(IDFase), 0) + 1, p_DataInicio, p_DataFim, COALESCE(p_Status, 0), p_UserName
        FROM PlanosNacionaisExames WHERE Ano = p_Ano AND IDEpoca = p_IDEpoca AND IDChamada = p_IDChamada;
    ELSE
        IF NOT EXISTS (SELECT 1 FROM PlanosNacionaisExames WHERE IDPlanoNacionalExames = p_IDPlanoNacionalExames) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A fase não existe.';
        END IF;
        UPDATE PlanosNacionaisExames
        SET Ano = p_Ano, IDEpoca = p_IDEpoca, IDChamada = p_IDChamada, DataInicio = p_DataInicio,
            DataFim = COALESCE(p_DataFim, DataFim), Status = COALESCE(p_Status, Status),
            IDUserAlteracao = p_UserName, DataAlteracao = NOW()
        WHERE IDPlanoNacionalExames = p_IDPlanoNacionalExames;
    END IF;
END //

-- Apaga uma fase sem candidatos nas suas sessões (as sessões ficam sem fase).
DROP PROCEDURE IF EXISTS GEC_DELETE_PlanosFasesProcesso_New //
CREATE PROCEDURE GEC_DELETE_PlanosFasesProcesso_New(IN p_IDPlanoNacionalExames INT, IN p_UserName BIGINT)
BEGIN
    IF EXISTS (SELECT 1 FROM PlanoExame pe JOIN InscricoesItems ii ON ii.IDPlanoExame = pe.IDPlanoExame
               WHERE pe.IDPlanoNacionalExames = p_IDPlanoNacionalExames) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A fase tem sessões com candidatos inscritos e não pode ser eliminada.';
    END IF;
    UPDATE PlanoExame SET IDPlanoNacionalExames = NULL WHERE IDPlanoNacionalExames = p_IDPlanoNacionalExames;
    DELETE FROM PlanosNacionaisExames WHERE IDPlanoNacionalExames = p_IDPlanoNacionalExames;
END //

DROP PROCEDURE IF EXISTS GEC_UPDATE_EstadoFases //
CREATE PROCEDURE GEC_UPDATE_EstadoFases(IN p_IDPlanoNacionalExames INT, IN p_Status INT, IN p_UserName BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM PlanosNacionaisExames WHERE IDPlanoNacionalExames = p_IDPlanoNacionalExames) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A fase não existe.';
    END IF;
    UPDATE PlanosNacionaisExames SET Status = p_Status, IDUserAlteracao = p_UserName, DataAlteracao = NOW()
    WHERE IDPlanoNacionalExames = p_IDPlanoNacionalExames;
END //

-- Junta à fase as sessões sem fase do seu ano/época/chamada e muda o estado da fase; concluída (2),
-- as sessões planeadas já passadas ficam realizadas. Devolve o número de sessões da fase.
DROP PROCEDURE IF EXISTS GEC_UPDATE_ActualizarSessoes //
CREATE PROCEDURE GEC_UPDATE_ActualizarSessoes(IN p_IDPlanoNacionalExames INT, IN p_Status INT, IN p_UserName BIGINT)
BEGIN
    UPDATE PlanoExame pe JOIN PlanosNacionaisExames f ON f.IDPlanoNacionalExames = p_IDPlanoNacionalExames
    SET pe.IDPlanoNacionalExames = f.IDPlanoNacionalExames
    WHERE pe.IDPlanoNacionalExames IS NULL AND pe.Ano = f.Ano AND pe.IDEpoca = f.IDEpoca AND pe.IDChamada = f.IDChamada;
    UPDATE PlanosNacionaisExames SET Status = p_Status, IDUserAlteracao = p_UserName, DataAlteracao = NOW()
    WHERE IDPlanoNacionalExames = p_IDPlanoNacionalExames;
    IF p_Status = 2 THEN
        UPDATE PlanoExame SET Status = 2
        WHERE IDPlanoNacionalExames = p_IDPlanoNacionalExames AND Status = 1 AND DataHoraExame < NOW();
    END IF;
    SELECT CAST(COUNT(*) AS INT) AS NumSessoes FROM PlanoExame WHERE IDPlanoNacionalExames = p_IDPlanoNacionalExames;
END //

DROP PROCEDURE IF EXISTS GEC_SELECT_ExisteFaseProcesso //
CREATE PROCEDURE GEC_SELECT_ExisteFaseProcesso(IN p_Ano INT, IN p_IDEpoca INT, IN p_IDFase INT, IN p_IDChamada INT)
BEGIN
    SELECT CAST(COUNT(*) AS INT) AS Existe FROM PlanosNacionaisExames
    WHERE Ano = p_Ano AND IDEpoca = p_IDEpoca AND IDFase = p_IDFase AND IDChamada = p_IDChamada;
END //

-- Fases activas: em curso e dentro das datas (fora delas só para contas com PermissaoForaData);
-- ShowAllFases junta as planeadas; sem ShowAllChamadas só a primeira chamada de cada ano/época.
DROP PROCEDURE IF EXISTS GEC_DevolvePlanoFaseActiva //
CREATE PROCEDURE GEC_DevolvePlanoFaseActiva(IN p_ShowAllChamadas TINYINT(1), IN p_ShowAllFases TINYINT(1), IN p_IDAccount INT)
BEGIN
    DECLARE v_ForaData TINYINT(1) DEFAULT IFNULL((SELECT PermissaoForaData FROM AdminAccountExtras WHERE IDAccount = p_IDAccount), 0);
    DROP TEMPORARY TABLE IF EXISTS tmp_FasesActivas;
    CREATE TEMPORARY TABLE tmp_FasesActivas AS
    SELECT v.* FROM V_PlanosNacionaisExames v
    WHERE (v.Status = 1 AND (v_ForaData = 1 OR NOW() BETWEEN v.DataInicio AND IFNULL(v.DataFim + INTERVAL 1 DAY, NOW())))
       OR (p_ShowAllFases = 1 AND v.Status = 0);
    SELECT t.* FROM tmp_FasesActivas t
    WHERE p_ShowAllChamadas = 1
       OR t.IDChamada = (SELECT MIN(IDChamada) FROM PlanosNacionaisExames f
                         WHERE f.Ano = t.Ano AND f.IDEpoca = t.IDEpoca AND (f.Status = 1 OR (p_ShowAllFases = 1 AND f.Status = 0)))
    ORDER BY t.Ano DESC, t.IDEpoca, t.IDChamada, t.IDFase;
    DROP TEMPORARY TABLE tmp_FasesActivas;
END //

DROP PROCEDURE IF EXISTS GEC_DevolveListaPlanosExames //
CREATE PROCEDURE GEC_DevolveListaPlanosExames()
BEGIN
    SELECT IDPlanoNacionalExames, Descricao, Ano, IDEpoca, IDChamada, IDFase, Status, Estado
    FROM V_PlanosNacionaisExames ORDER BY Ano DESC, IDEpoca, IDChamada, IDFase;
END //

DROP PROCEDURE IF EXISTS GEC_DevolveInfoPlanoFaseActivo //
CREATE PROCEDURE GEC_DevolveInfoPlanoFaseActivo(IN p_IDPlanoNacionalExames INT)
BEGIN
    SELECT v.*, CAST((SELECT COUNT(*) FROM PlanoExame pe JOIN V_PlanosExamesCandidatos c ON c.IDPlanoExame = pe.IDPlanoExame
                      WHERE pe.IDPlanoNacionalExames = v.IDPlanoNacionalExames) AS INT) AS NumInscritos
    FROM V_PlanosNacionaisExames v WHERE v.IDPlanoNacionalExames = p_IDPlanoNacionalExames;
END //

-- ---------------------------------------------------------------------------------------------
-- Sessões (planos de exame)
-- ---------------------------------------------------------------------------------------------

-- Nova sessão: fase e período de inscrição da fase não concluída do ano/época/chamada (sem fase: de
-- hoje à data do exame); número de sessão seguinte; sem vagas indicadas, 20.
DROP PROCEDURE IF EXISTS GEC_InsereNovoExame //
CREATE PROCEDURE GEC_InsereNovoExame(IN p_IDEpoca INT, IN p_IDDistrito INT, IN p_sLocalExame VARCHAR(200), IN p_sMoradaExame VARCHAR(200),
                                     IN p_dataHora DATETIME, IN p_IDTipoExame INT, IN p_IDTipoProva INT, IN p_Ano INT, IN p_IDChamada INT,
                                     IN p_Nvagas INT, IN p_IDAccount INT)
BEGIN
    DECLARE v_Fase INT;
    IF p_dataHora IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Indique a data e hora do exame.';
    END IF;
    SET v_Fase = (SELECT IDPlanoNacionalExames FROM PlanosNacionaisExames
                  WHERE Ano = p_Ano AND IDEpoca = p_IDEpoca AND IDChamada = p_IDChamada AND Status <> 2
                  ORDER BY IDFase DESC LIMIT 1);
    INSERT INTO PlanoExame (IDPlanoNacionalExames, Ano, IDEpoca, IDChamada, IDTipoExame, IDTipoProva, IDDistrito, NumeroSessao,
                            LocalExame, MoradaExame, DataHoraExame, DataInscricaoInicio, DataInscricaoFim, Vagas, Status, IDUser)
    SELECT v_Fase, p_Ano, p_IDEpoca, p_IDChamada, p_IDTipoExame, p_IDTipoProva, p_IDDistrito,
           (SELECT COALESCE(MAX(NumeroSessao), 0) + 1 FROM PlanoExame
            WHERE Ano = p_Ano AND IDEpoca = p_IDEpoca AND IDChamada = p_IDChamada AND IDTipoExame = p_IDTipoExame
              AND IDTipoProva = p_IDTipoProva AND IDDistrito = p_IDDistrito),
           p_sLocalExame, p_sMoradaExame, p_dataHora,
           COALESCE(DATE(f.DataInicio), CURDATE()), LEAST(COALESCE(DATE(f.DataFim), DATE(p_dataHora)), DATE(p_dataHora)),
           COALESCE(p_Nvagas, 20), 1, p_IDAccount
    FROM (SELECT 1) d LEFT JOIN PlanosNacionaisExames f ON f.IDPlanoNacionalExames = v_Fase;
END //

DROP PROCEDURE IF EXISTS GEC_InsertPlanoExameInscricao //
CREATE PROCEDURE GEC_InsertPlanoExameInscricao(IN p_IDDistrito INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT,
                                               IN p_IDChamada INT, IN p_MoradaExame VARCHAR(200), IN p_LocalExame VARCHAR(200),
                                               IN p_DataHoraExame DATETIME, IN p_IDUser BIGINT)
BEGIN
    CALL GEC_InsereNovoExame(p_IDEpoca, p_IDDistrito, p_LocalExame, p_MoradaExame, p_DataHoraExame, p_IDTipoExame, p_IDTipoProva,
                             p_Ano, p_IDChamada, NULL, p_IDUser);
END //

-- Apaga a sessão dada pelo id e pelas suas chaves. Devolve 0 apagada, 1 a sessão não existe,
-- 2 a sessão tem inscrições.
DROP PROCEDURE IF EXISTS GEC_EliminarPlanoSessaoExame //
CREATE PROCEDURE GEC_EliminarPlanoSessaoExame(IN p_Ano INT, IN p_IDEpoca INT, IN p_IDDistrito INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT,
                                              IN p_IDChamada INT, IN p_IDPlanoExame INT, IN p_IDUser BIGINT, OUT p_RETURN_VALUE INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame AND Ano = p_Ano AND IDEpoca = p_IDEpoca
                   AND IDDistrito = p_IDDistrito AND IDTipoExame = p_IDTipoExame AND IDTipoProva = p_IDTipoProva AND IDChamada = p_IDChamada) THEN
        SET p_RETURN_VALUE = 1;
    ELSEIF EXISTS (SELECT 1 FROM InscricoesItems WHERE IDPlanoExame = p_IDPlanoExame) THEN
        SET p_RETURN_VALUE = 2;
    ELSE
        DELETE FROM PlanosExamesInscricoesJuri WHERE IDPlanoExame = p_IDPlanoExame;
        DELETE FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame;
        SET p_RETURN_VALUE = 0;
    END IF;
END //

DROP PROCEDURE IF EXISTS GEC_Select_PlanosExamesInscricoes //
CREATE PROCEDURE GEC_Select_PlanosExamesInscricoes(IN p_IDDA INT)
BEGIN
    SELECT * FROM V_PlanosExamesSessoes WHERE IDDistrito = p_IDDA
    ORDER BY Ano DESC, IDEpoca, IDChamada, IDTipoExame, IDTipoProva, NumeroSessao;
END //

-- Candidatos das sessões de um distrito, ano, época, chamada, exame e prova.
DROP PROCEDURE IF EXISTS GEC_SELECT_ConsultaSessao //
CREATE PROCEDURE GEC_SELECT_ConsultaSessao(IN p_IDDA INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDChamada INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT)
BEGIN
    SELECT s.NumeroSessao, s.LocalExame, s.MoradaExame, s.DataHoraExame, s.DataExame, s.HoraExame, s.Distrito, c.*
    FROM V_PlanosExamesSessoes s JOIN V_PlanosExamesCandidatos c ON c.IDPlanoExame = s.IDPlanoExame
    WHERE (IFNULL(p_IDDA, 0) <= 0 OR s.IDDistrito = p_IDDA) AND (IFNULL(p_Ano, 0) <= 0 OR s.Ano = p_Ano)
      AND (IFNULL(p_IDEpoca, 0) <= 0 OR s.IDEpoca = p_IDEpoca) AND (IFNULL(p_IDChamada, 0) <= 0 OR s.IDChamada = p_IDChamada)
      AND (IFNULL(p_IDTipoExame, 0) <= 0 OR s.IDTipoExame = p_IDTipoExame) AND (IFNULL(p_IDTipoProva, 0) <= 0 OR s.IDTipoProva = p_IDTipoProva)
    ORDER BY s.NumeroSessao, c.NomeEntidade;
END //

DROP PROCEDURE IF EXISTS GEC_SELECT_ExamesInscricoesSessao //
CREATE PROCEDURE GEC_SELECT_ExamesInscricoesSessao(IN p_IDPlanoExame INT)
BEGIN
    SELECT s.*, s.NVagas - s.NumInscritos AS VagasLivres FROM V_PlanosExamesSessoes s WHERE s.IDPlanoExame = p_IDPlanoExame;
END //

DROP PROCEDURE IF EXISTS EX_GEC_SELECT_ExamesInscricoesSessao //
CREATE PROCEDURE EX_GEC_SELECT_ExamesInscricoesSessao(IN p_IDPlanoExame INT)
BEGIN
    SELECT s.*, s.NVagas - s.NumInscritos AS VagasLivres,
           CAST((SELECT COUNT(*) FROM PlanosExamesInscricoesJuri j WHERE j.IDPlanoExame = s.IDPlanoExame) AS INT) AS NumJuris,
           pe.DataInscricaoInicio, pe.DataInscricaoFim
    FROM V_PlanosExamesSessoes s JOIN PlanoExame pe ON pe.IDPlanoExame = s.IDPlanoExame
    WHERE s.IDPlanoExame = p_IDPlanoExame;
END //

-- Dados da sessão; uma data ou vagas não enviadas ficam como estão.
DROP PROCEDURE IF EXISTS GEC_UPDATE_ExamesInscricoesDadosSessao //
CREATE PROCEDURE GEC_UPDATE_ExamesInscricoesDadosSessao(IN p_IDPlanoExame INT, IN p_NumeroSessao INT, IN p_LocalExame VARCHAR(200),
                                                        IN p_MoradaExame VARCHAR(200), IN p_DataHoraExame DATETIME, IN p_Status INT,
                                                        IN p_Ano INT, IN p_IDUser BIGINT, IN p_NVagas INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A sessão não existe.';
    END IF;
    UPDATE PlanoExame
    SET NumeroSessao = p_NumeroSessao, LocalExame = p_LocalExame, MoradaExame = p_MoradaExame,
        DataHoraExame = COALESCE(p_DataHoraExame, DataHoraExame), Status = p_Status, Ano = p_Ano,
        Vagas = COALESCE(p_NVagas, Vagas), IDUser = p_IDUser
    WHERE IDPlanoExame = p_IDPlanoExame;
END //

DROP PROCEDURE IF EXISTS EX_GEC_UPDATE_ExamesInscricoesDadosSessao //
CREATE PROCEDURE EX_GEC_UPDATE_ExamesInscricoesDadosSessao(IN p_IDPlanoExame INT, IN p_NumeroSessao INT, IN p_LocalExame VARCHAR(200),
                                                           IN p_MoradaExame VARCHAR(200), IN p_DataHoraExame DATETIME, IN p_Status INT,
                                                           IN p_Ano INT, IN p_IDUser BIGINT, IN p_NVagas INT)
BEGIN
    CALL GEC_UPDATE_ExamesInscricoesDadosSessao(p_IDPlanoExame, p_NumeroSessao, p_LocalExame, p_MoradaExame, p_DataHoraExame,
                                                p_Status, p_Ano, p_IDUser, p_NVagas);
END //

-- Desdobra uma sessão: os últimos p_NumeroCandidatos (por nome) passam para uma sessão nova igual
-- (à hora p_DataHoraExameNovo, quando dada). A mensagem diz o que foi feito ou porque não foi.
DROP PROCEDURE IF EXISTS GEC_UPDATE_DesdobraPlanosExamesInscricoes //
CREATE PROCEDURE GEC_UPDATE_DesdobraPlanosExamesInscricoes(IN p_IDPlanoExame INT, IN p_NumeroCandidatos INT, IN p_DataHoraExameNovo DATETIME,
                                                           IN p_IDUser BIGINT, OUT p_Mensagem VARCHAR(255))
BEGIN
    DECLARE v_Inscritos INT;
    DECLARE v_Novo INT;
    SET v_Inscritos = (SELECT COUNT(*) FROM V_PlanosExamesCandidatos WHERE IDPlanoExame = p_IDPlanoExame);
    IF NOT EXISTS (SELECT 1 FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame) THEN
        SET p_Mensagem = 'A sessão não existe.';
    ELSEIF EXISTS (SELECT 1 FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame AND Status IN (0, 3)) THEN
        SET p_Mensagem = 'A sessão está anulada ou tem os resultados confirmados: não pode ser desdobrada.';
    ELSEIF IFNULL(p_NumeroCandidatos, 0) < 1 OR p_NumeroCandidatos >= v_Inscritos THEN
        SET p_Mensagem = CONCAT('A sessão tem ', v_Inscritos, ' candidato(s): ',
                                IF(v_Inscritos < 2, 'não pode ser desdobrada.',
                                   CONCAT('a nova sessão deve ficar com 1 a ', v_Inscritos - 1, ' candidato(s). A sessão não foi desdobrada.')));
    ELSE
        INSERT INTO PlanoExame (IDPlanoNacionalExames, Ano, IDEpoca, IDChamada, IDTipoExame, IDTipoProva, IDDistrito, NumeroSessao,
                                LocalExame, MoradaExame, DataHoraExame, DataInscricaoInicio, DataInscricaoFim, Vagas, Valor, Status, IDUser)
        SELECT pe.IDPlanoNacionalExames, pe.Ano, pe.IDEpoca, pe.IDChamada, pe.IDTipoExame, pe.IDTipoProva, pe.IDDistrito,
               (SELECT MAX(x.NumeroSessao) + 1 FROM PlanoExame x
                WHERE x.Ano = pe.Ano AND x.IDEpoca = pe.IDEpoca AND x.IDChamada = pe.IDChamada AND x.IDTipoExame = pe.IDTipoExame
                  AND x.IDTipoProva = pe.IDTipoProva AND x.IDDistrito = pe.IDDistrito),
               pe.LocalExame, pe.MoradaExame, COALESCE(p_DataHoraExameNovo, pe.DataHoraExame), pe.DataInscricaoInicio, pe.DataInscricaoFim,
               pe.Vagas, pe.Valor, pe.Status, p_IDUser
        FROM PlanoExame pe WHERE pe.IDPlanoExame = p_IDPlanoExame;
        SET v_Novo = LAST_INSERT_ID();
        UPDATE InscricoesItems ii
        JOIN (SELECT IDInscricaoExames FROM V_PlanosExamesCandidatos WHERE IDPlanoExame = p_IDPlanoExame
              ORDER BY NomeEntidade DESC, IDInscricaoExames DESC LIMIT p_NumeroCandidatos) m ON m.IDInscricaoExames = ii.IDInscricaoExames
        SET ii.IDPlanoExame = v_Novo, ii.NumeroConvocatoria = NULL;
        SET p_Mensagem = CONCAT('Sessão desdobrada: ', p_NumeroCandidatos, ' candidato(s) passaram para a sessão n.º ',
                                (SELECT NumeroSessao FROM PlanoExame WHERE IDPlanoExame = v_Novo), ' (IDPlanoExame ', v_Novo, ').');
    END IF;
END //

DROP PROCEDURE IF EXISTS EX_GEC_UPDATE_DesdobraPlanosExamesInscricoes //
CREATE PROCEDURE EX_GEC_UPDATE_DesdobraPlanosExamesInscricoes(IN p_IDPlanoExame INT, IN p_NumeroCandidatos INT, IN p_DataHoraExameNovo DATETIME,
                                                              IN p_IDUser BIGINT, OUT p_Mensagem VARCHAR(255))
BEGIN
    CALL GEC_UPDATE_DesdobraPlanosExamesInscricoes(p_IDPlanoExame, p_NumeroCandidatos, p_DataHoraExameNovo, p_IDUser, p_Mensagem);
END //

-- Apaga uma sessão sem inscrições (e o seu júri); a mensagem diz o que foi feito ou porque não foi.
DROP PROCEDURE IF EXISTS GEC_DELETE_PlanosExamesInscricoesSessao //
CREATE PROCEDURE GEC_DELETE_PlanosExamesInscricoesSessao(IN p_IDPlanoExame INT, IN p_IDUser BIGINT, OUT p_Mensagem VARCHAR(255))
BEGIN
    DECLARE v_Inscricoes INT DEFAULT (SELECT COUNT(*) FROM InscricoesItems WHERE IDPlanoExame = p_IDPlanoExame);
    IF NOT EXISTS (SELECT 1 FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame) THEN
        SET p_Mensagem = 'A sessão não existe.';
    ELSEIF v_Inscricoes > 0 THEN
        SET p_Mensagem = CONCAT('A sessão tem ', v_Inscricoes, ' inscrição(ões) e não pode ser apagada.');
    ELSE
        DELETE FROM PlanosExamesInscricoesJuri WHERE IDPlanoExame = p_IDPlanoExame;
        DELETE FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame;
        SET p_Mensagem = 'Sessão apagada.';
    END IF;
END //

DROP PROCEDURE IF EXISTS EX_GEC_DELETE_PlanosExamesInscricoesSessao //
CREATE PROCEDURE EX_GEC_DELETE_PlanosExamesInscricoesSessao(IN p_IDPlanoExame INT, IN p_IDUser BIGINT, OUT p_Mensagem VARCHAR(255))
BEGIN
    CALL GEC_DELETE_PlanosExamesInscricoesSessao(p_IDPlanoExame, p_IDUser, p_Mensagem);
END //

-- Lista de sessões para escolha (Descricao: sessão, local e data).
DROP PROCEDURE IF EXISTS GEC_DevolveListaPlanosExamesSessoes //
CREATE PROCEDURE GEC_DevolveListaPlanosExamesSessoes(IN p_Ano INT, IN p_IDDistrito INT, IN p_IDEpoca INT, IN p_IDChamada INT,
                                                     IN p_IDTipoExame INT, IN p_IDTipoProva INT)
BEGIN
    SELECT s.IDPlanoExame, CONCAT('Sessão ', s.NumeroSessao, ' - ', s.LocalExame, ' - ', s.DataExame, ' ', s.HoraExame) AS Descricao,
           s.NumeroSessao, s.LocalExame, s.MoradaExame, s.DataHoraExame, s.Distrito, s.TipoExame, s.TipoProva, s.Status, s.Estado,
           s.NVagas, s.NumInscritos
    FROM V_PlanosExamesSessoes s
    WHERE (IFNULL(p_Ano, 0) <= 0 OR s.Ano = p_Ano) AND (IFNULL(p_IDDistrito, 0) <= 0 OR s.IDDistrito = p_IDDistrito)
      AND (IFNULL(p_IDEpoca, 0) <= 0 OR s.IDEpoca = p_IDEpoca) AND (IFNULL(p_IDChamada, 0) <= 0 OR s.IDChamada = p_IDChamada)
      AND (IFNULL(p_IDTipoExame, 0) <= 0 OR s.IDTipoExame = p_IDTipoExame) AND (IFNULL(p_IDTipoProva, 0) <= 0 OR s.IDTipoProva = p_IDTipoProva)
    ORDER BY s.DataHoraExame, s.NumeroSessao;
END //

DROP PROCEDURE IF EXISTS EX_GEC_DevolveListaPlanosExamesSessoes //
CREATE PROCEDURE EX_GEC_DevolveListaPlanosExamesSessoes(IN p_Ano INT, IN p_IDDistrito INT, IN p_IDEpoca INT, IN p_IDChamada INT,
                                                        IN p_IDTipoExame INT, IN p_IDTipoProva INT)
BEGIN
    CALL GEC_DevolveListaPlanosExamesSessoes(p_Ano, p_IDDistrito, p_IDEpoca, p_IDChamada, p_IDTipoExame, p_IDTipoProva);
END //

-- Local da primeira sessão (a mais cedo) de um distrito, ano, época, exame, prova e chamada.
DROP PROCEDURE IF EXISTS GEC_SELECT_EnderecoPrimeiraSessao //
CREATE PROCEDURE GEC_SELECT_EnderecoPrimeiraSessao(IN p_IDServicoNucleo INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDTipoExame INT,
                                                   IN p_IDTipoProva INT, IN p_IDChamada INT)
BEGIN
    SELECT s.IDPlanoExame, s.NumeroSessao, s.LocalExame, s.MoradaExame, s.DataHoraExame, s.DataExame, s.HoraExame, s.Distrito
    FROM V_PlanosExamesSessoes s
    WHERE s.IDDistrito = p_IDServicoNucleo AND s.Ano = p_Ano AND s.IDEpoca = p_IDEpoca AND s.IDTipoExame = p_IDTipoExame
      AND s.IDTipoProva = p_IDTipoProva AND s.IDChamada = p_IDChamada AND s.Status <> 0
    ORDER BY s.DataHoraExame, s.NumeroSessao LIMIT 1;
END //

DROP PROCEDURE IF EXISTS listaInscritosExame //
CREATE PROCEDURE listaInscritosExame(IN p_IDPlanoExame INT)
BEGIN
    SELECT c.* FROM V_PlanosExamesCandidatos c WHERE c.IDPlanoExame = p_IDPlanoExame ORDER BY c.NomeEntidade;
END //

DROP PROCEDURE IF EXISTS GEC_NumCandidatosPorDistrito //
CREATE PROCEDURE GEC_NumCandidatosPorDistrito(IN p_IDDistrito INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDTipoExame INT,
                                              IN p_IDTipoProva INT, IN p_IDChamada INT)
BEGIN
    SELECT CAST(COUNT(*) AS INT) AS NumCandidatos
    FROM V_PlanosExamesCandidatos c JOIN PlanoExame pe ON pe.IDPlanoExame = c.IDPlanoExame
    WHERE pe.IDDistrito = p_IDDistrito AND pe.Ano = p_Ano AND pe.IDEpoca = p_IDEpoca AND pe.IDTipoExame = p_IDTipoExame
      AND (IFNULL(p_IDTipoProva, 0) <= 0 OR pe.IDTipoProva = p_IDTipoProva) AND (IFNULL(p_IDChamada, 0) <= 0 OR pe.IDChamada = p_IDChamada);
END //

-- Referências multibanco das inscrições de uma sessão.
DROP PROCEDURE IF EXISTS EX_GetRefMBPlanoExame //
CREATE PROCEDURE EX_GetRefMBPlanoExame(IN p_idPlanoExame INT)
BEGIN
    SELECT c.IDInscricaoExames, c.IDInscricao, c.RefInscricao, c.IDEntidade, c.NomeEntidade, ol.IDNLiquidacao, ol.EntidadeMB,
           ol.ReferenciaMB, ol.ValorTotal, ol.IDStatus AS IDStatusPagamento,
           CASE ol.IDStatus WHEN 1 THEN 'Por pagar' WHEN 2 THEN 'Paga' ELSE 'Anulada' END AS EstadoPagamento, ol.UtenteDataPagamento
    FROM V_PlanosExamesCandidatos c JOIN OrdensLiquidacao ol ON ol.IDNLiquidacao = c.IDNLiquidacao
    WHERE c.IDPlanoExame = p_idPlanoExame ORDER BY c.NomeEntidade;
END //

-- Convocatórias: de uma inscrição (p_IDInscricaoExames, chamada de ReportsFactory) ou das sessões de um
-- distrito/ano/época/chamada/exame (prova e sessão quando dadas), dos candidatos que sabem ler ou não;
-- sem p_All só as ainda não impressas. As impressas recebem o número de convocatória seguinte.
DROP PROCEDURE IF EXISTS USPRepConvocatoria //
CREATE PROCEDURE USPRepConvocatoria(IN p_IDDA INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDChamada INT, IN p_IDTipoExame INT,
                                    IN p_IDTipoProva INT, IN p_SabeLer TINYINT(1), IN p_All TINYINT(1), IN p_NSessao INT, IN p_IDUser BIGINT,
                                    IN p_IDInscricaoExames INT, IN p_DataHoraExame DATETIME)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmp_Convocatorias;
    CREATE TEMPORARY TABLE tmp_Convocatorias AS
    SELECT c.IDInscricaoExames FROM V_PlanosExamesCandidatos c JOIN PlanoExame pe ON pe.IDPlanoExame = c.IDPlanoExame
    WHERE (p_IDInscricaoExames IS NOT NULL AND c.IDInscricaoExames = p_IDInscricaoExames)
       OR (p_IDInscricaoExames IS NULL AND pe.IDDistrito = p_IDDA AND pe.Ano = p_Ano AND pe.IDEpoca = p_IDEpoca
           AND pe.IDChamada = p_IDChamada AND pe.IDTipoExame = p_IDTipoExame AND (IFNULL(p_IDTipoProva, 0) <= 0 OR pe.IDTipoProva = p_IDTipoProva)
           AND (IFNULL(p_NSessao, 0) <= 0 OR pe.NumeroSessao = p_NSessao) AND (p_SabeLer IS NULL OR c.SabeLer = p_SabeLer)
           AND (p_All = 1 OR c.NumeroConvocatoria IS NULL) AND (p_DataHoraExame IS NULL OR pe.DataHoraExame = p_DataHoraExame));
    SET @v_Conv = (SELECT COALESCE(MAX(NumeroConvocatoria), 0) FROM InscricoesItems);
    UPDATE InscricoesItems SET NumeroConvocatoria = (@v_Conv := @v_Conv + 1)
    WHERE NumeroConvocatoria IS NULL AND IDInscricaoExames IN (SELECT IDInscricaoExames FROM tmp_Convocatorias)
    ORDER BY IDPlanoExame, IDInscricaoExames;
    SELECT c.IDInscricaoExames, ii.NumeroConvocatoria, c.RefInscricao, c.IDEntidade, c.NomeEntidade, c.DocumentoIdentificacao, c.NDocDI,
           c.Morada, c.CodigoPostal, c.Localidade, c.SabeLer, s.IDPlanoExame, s.NumeroSessao, s.Ano, s.Epoca, s.Chamada, s.TipoExame,
           s.TipoProva, s.Distrito, s.LocalExame, s.MoradaExame, s.DataHoraExame, s.DataExame, s.HoraExame
    FROM tmp_Convocatorias t
    JOIN V_PlanosExamesCandidatos c ON c.IDInscricaoExames = t.IDInscricaoExames
    JOIN InscricoesItems ii ON ii.IDInscricaoExames = t.IDInscricaoExames
    JOIN V_PlanosExamesSessoes s ON s.IDPlanoExame = c.IDPlanoExame
    ORDER BY s.NumeroSessao, c.NomeEntidade;
    DROP TEMPORARY TABLE tmp_Convocatorias;
END //

DROP PROCEDURE IF EXISTS USPRepConvocatoriaNova //
CREATE PROCEDURE USPRepConvocatoriaNova(IN p_IDDA INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDChamada INT, IN p_IDTipoExame INT,
                                        IN p_IDTipoProva INT, IN p_SabeLer TINYINT(1), IN p_All TINYINT(1), IN p_NSessao INT,
                                        IN p_DataHoraExame DATETIME, IN p_IDUser BIGINT)
BEGIN
    CALL USPRepConvocatoria(p_IDDA, p_Ano, p_IDEpoca, p_IDChamada, p_IDTipoExame, p_IDTipoProva, p_SabeLer, p_All, p_NSessao, p_IDUser,
                            NULL, p_DataHoraExame);
END //

-- Etiquetas (registo colectivo): nome e morada dos candidatos das sessões pedidas.
DROP PROCEDURE IF EXISTS USPDevolveRegistoColectivo //
CREATE PROCEDURE USPDevolveRegistoColectivo(IN p_IDDistrito INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDChamada INT, IN p_IDTipoExame INT,
                                            IN p_NSessao INT, IN p_IDTipoProva INT, IN p_idPlanoExame INT)
BEGIN
    SELECT c.NomeEntidade, c.Morada, c.CodigoPostal, c.Localidade, c.RefInscricao, c.IDInscricaoExames, pe.IDPlanoExame, pe.NumeroSessao
    FROM V_PlanosExamesCandidatos c JOIN PlanoExame pe ON pe.IDPlanoExame = c.IDPlanoExame
    WHERE (IFNULL(p_idPlanoExame, 0) <= 0 OR pe.IDPlanoExame = p_idPlanoExame)
      AND (IFNULL(p_IDDistrito, 0) <= 0 OR pe.IDDistrito = p_IDDistrito) AND (IFNULL(p_Ano, 0) <= 0 OR pe.Ano = p_Ano)
      AND (IFNULL(p_IDEpoca, 0) <= 0 OR pe.IDEpoca = p_IDEpoca) AND (IFNULL(p_IDChamada, 0) <= 0 OR pe.IDChamada = p_IDChamada)
      AND (IFNULL(p_IDTipoExame, 0) <= 0 OR pe.IDTipoExame = p_IDTipoExame) AND (IFNULL(p_NSessao, 0) <= 0 OR pe.NumeroSessao = p_NSessao)
      AND (IFNULL(p_IDTipoProva, 0) <= 0 OR pe.IDTipoProva = p_IDTipoProva)
    ORDER BY pe.NumeroSessao, c.NomeEntidade;
END //

DROP PROCEDURE IF EXISTS EX_USPDevolveRegistoColectivo //
CREATE PROCEDURE EX_USPDevolveRegistoColectivo(IN p_idPlanoExame INT, IN p_IDDistrito INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDChamada INT,
                                               IN p_IDTipoExame INT, IN p_NSessao INT, IN p_IDTipoProva INT)
BEGIN
    CALL USPDevolveRegistoColectivo(p_IDDistrito, p_Ano, p_IDEpoca, p_IDChamada, p_IDTipoExame, p_NSessao, p_IDTipoProva, p_idPlanoExame);
END //

-- Pauta sem resultados: candidatos numerados por nome, por sessão.
DROP PROCEDURE IF EXISTS USPRepPautaSemValores //
CREATE PROCEDURE USPRepPautaSemValores(IN p_IDDistrito INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDChamada INT, IN p_IDTipoExame INT,
                                       IN p_NSessao INT, IN p_IDTipoProva INT)
BEGIN
    SELECT CAST(ROW_NUMBER() OVER (PARTITION BY s.IDPlanoExame ORDER BY c.NomeEntidade) AS INT) AS Numero,
           c.NomeEntidade, c.DocumentoIdentificacao, c.NDocDI, c.NumeroConvocatoria, c.SabeLer, c.IDInscricaoExames,
           s.IDPlanoExame, s.NumeroSessao, s.Ano, s.Epoca, s.Chamada, s.TipoExame, s.TipoProva, s.Distrito, s.LocalExame,
           s.DataHoraExame, s.DataExame, s.HoraExame
    FROM V_PlanosExamesSessoes s JOIN V_PlanosExamesCandidatos c ON c.IDPlanoExame = s.IDPlanoExame
    WHERE s.IDDistrito = p_IDDistrito AND s.Ano = p_Ano AND s.IDEpoca = p_IDEpoca AND s.IDChamada = p_IDChamada
      AND s.IDTipoExame = p_IDTipoExame AND (IFNULL(p_NSessao, 0) <= 0 OR s.NumeroSessao = p_NSessao)
      AND (IFNULL(p_IDTipoProva, 0) <= 0 OR s.IDTipoProva = p_IDTipoProva)
    ORDER BY s.NumeroSessao, c.NomeEntidade;
END //

-- Muda uma inscrição de sessão. A sessão de destino tem de ser do ano, época, chamada, prova e exame
-- dados (os não dados: os da sessão de origem) e nenhuma das duas pode ter os resultados confirmados.
DROP PROCEDURE IF EXISTS USPAlteraInscricaoItem //
CREATE PROCEDURE USPAlteraInscricaoItem(IN p_IDPlanoExame INT, IN p_IDInscricaoExames BIGINT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDChamada INT,
                                        IN p_IDTipoProva INT, IN p_IDTipoExame INT, IN p_IDUser BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM InscricoesItems ii JOIN PlanoExame o ON o.IDPlanoExame = ii.IDPlanoExame
                   WHERE ii.IDInscricaoExames = p_IDInscricaoExames AND ii.ResultadoConfirmado = 0 AND o.Status <> 3) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A inscrição não existe ou já tem os resultados confirmados.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM InscricoesItems ii JOIN PlanoExame o ON o.IDPlanoExame = ii.IDPlanoExame
                   JOIN PlanoExame d ON d.IDPlanoExame = p_IDPlanoExame
                   WHERE ii.IDInscricaoExames = p_IDInscricaoExames AND d.Status IN (1, 2)
                     AND d.Ano = COALESCE(p_Ano, o.Ano) AND d.IDEpoca = COALESCE(p_IDEpoca, o.IDEpoca)
                     AND d.IDChamada = COALESCE(p_IDChamada, o.IDChamada) AND d.IDTipoProva = COALESCE(p_IDTipoProva, o.IDTipoProva)
                     AND d.IDTipoExame = COALESCE(p_IDTipoExame, o.IDTipoExame)) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A sessão de destino não existe, não está aberta ou não é do mesmo exame e prova.';
    END IF;
    UPDATE InscricoesItems SET IDPlanoExame = p_IDPlanoExame, NumeroConvocatoria = NULL WHERE IDInscricaoExames = p_IDInscricaoExames;
END //

DROP PROCEDURE IF EXISTS EX_USPAlteraInscricaoItem //
CREATE PROCEDURE EX_USPAlteraInscricaoItem(IN p_IDPlanoExameNew INT, IN p_IDInscricaoExames BIGINT, IN p_IDUser BIGINT)
BEGIN
    CALL USPAlteraInscricaoItem(p_IDPlanoExameNew, p_IDInscricaoExames, NULL, NULL, NULL, NULL, NULL, p_IDUser);
END //

DROP PROCEDURE IF EXISTS GEC_UPDATE_FaseDatas //
CREATE PROCEDURE GEC_UPDATE_FaseDatas(IN p_idplanonacionalexames INT, IN p_DataFim DATETIME, IN p_IDUser BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM PlanosNacionaisExames WHERE IDPlanoNacionalExames = p_idplanonacionalexames) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A fase não existe.';
    END IF;
    UPDATE PlanosNacionaisExames SET DataFim = p_DataFim, IDUserAlteracao = p_IDUser, DataAlteracao = NOW()
    WHERE IDPlanoNacionalExames = p_idplanonacionalexames;
END //

-- ---------------------------------------------------------------------------------------------
-- Resultados: verificações, consulta e confirmação
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS VerificaResultadosConfirmadosIDPlanoExame //
CREATE PROCEDURE VerificaResultadosConfirmadosIDPlanoExame(IN p_IDPlanoExame INT)
BEGIN
    SELECT CAST(EXISTS (SELECT 1 FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame AND Status = 3) AS INT) AS ResultadosConfirmados;
END //

DROP PROCEDURE IF EXISTS EX_VerificaResultadosConfirmadosIDPlanoExame //
CREATE PROCEDURE EX_VerificaResultadosConfirmadosIDPlanoExame(IN p_IDPlanoExame INT)
BEGIN
    CALL VerificaResultadosConfirmadosIDPlanoExame(p_IDPlanoExame);
END //

DROP PROCEDURE IF EXISTS VerificaResultadosConfirmadosIDInscricaoItem //
CREATE PROCEDURE VerificaResultadosConfirmadosIDInscricaoItem(IN p_IDInscricaoItem INT)
BEGIN
    SELECT CAST(EXISTS (SELECT 1 FROM InscricoesItems WHERE IDInscricaoExames = p_IDInscricaoItem AND ResultadoConfirmado = 1) AS INT) AS ResultadosConfirmados;
END //

DROP PROCEDURE IF EXISTS EX_VerificaResultadosConfirmadosIDInscricaoItem //
CREATE PROCEDURE EX_VerificaResultadosConfirmadosIDInscricaoItem(IN p_IDInscricaoItem INT)
BEGIN
    CALL VerificaResultadosConfirmadosIDInscricaoItem(p_IDInscricaoItem);
END //

-- Resultados de todas as sessões de uma inscrição.
DROP PROCEDURE IF EXISTS ConsultaResultadosInscricao //
CREATE PROCEDURE ConsultaResultadosInscricao(IN p_IDInscricao INT)
BEGIN
    SELECT ii.IDInscricaoExames, ii.IDInscricao, ii.IDStatus, st.Texto AS Estado, ii.RespostasCertas, ii.RespostasErradas, ii.Falta,
           ii.ResultadoTeorico, ii.ResultadoPratico, ii.ObservacoesResultado AS Observacoes, ii.ResultadoConfirmado, ii.DataConfirmacao,
           s.IDPlanoExame, s.NumeroSessao, s.Ano, s.Epoca, s.Chamada, s.TipoExame, s.TipoProva, s.Distrito, s.LocalExame, s.DataHoraExame
    FROM InscricoesItems ii JOIN V_PlanosExamesSessoes s ON s.IDPlanoExame = ii.IDPlanoExame
    LEFT JOIN DropDowns st ON st.TipoDados = 71 AND st.ID = ii.IDStatus
    WHERE ii.IDInscricao = p_IDInscricao
    ORDER BY s.DataHoraExame;
END //

-- Confirma os resultados de uma sessão: cada candidato com resultado (com p_ConfirmaTodos também os
-- sem resultado, que ficam com falta) passa a aprovado (2), reprovado (3, 'R' no resultado da prova da
-- sessão) ou faltou (4); sem candidatos por confirmar a sessão fica com os resultados confirmados (3).
-- p_Cria2Chamada numa 1ª chamada inscreve os que faltaram na sessão seguinte da 2ª chamada (criada
-- igual, 14 dias depois, quando não há nenhuma).
DROP PROCEDURE IF EXISTS EX_ConfirmarResultados //
CREATE PROCEDURE EX_ConfirmarResultados(IN p_IDPlanoExame INT, IN p_IDAccount BIGINT, IN p_Cria2Chamada TINYINT(1), IN p_ConfirmaTodos TINYINT(1))
BEGIN
    DECLARE v_Prova INT;
    DECLARE v_Chamada INT;
    DECLARE v_Segunda INT;
    SET v_Prova = (SELECT IDTipoProva FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame);
    SET v_Chamada = (SELECT IDChamada FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame);
    IF v_Prova IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A sessão não existe.';
    END IF;
    IF EXISTS (SELECT 1 FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame AND Status = 3) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Os resultados desta sessão já foram confirmados.';
    END IF;

    UPDATE InscricoesItems ii JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao
    SET ii.Falta = IF(ii.ResultadoTeorico IS NULL AND ii.ResultadoPratico IS NULL, 1, ii.Falta),
        ii.IDStatus = CASE WHEN ii.Falta = 1 OR (ii.ResultadoTeorico IS NULL AND ii.ResultadoPratico IS NULL) THEN 4
                           WHEN COALESCE(IF(v_Prova = 2, ii.ResultadoPratico, ii.ResultadoTeorico),
                                         IF(v_Prova = 2, ii.ResultadoTeorico, ii.ResultadoPratico)) = 'R' THEN 3
                           ELSE 2 END,
        ii.ResultadoConfirmado = 1, ii.IDUserConfirmacao = p_IDAccount, ii.DataConfirmacao = NOW()
    WHERE ii.IDPlanoExame = p_IDPlanoExame AND ii.ResultadoConfirmado = 0 AND i.IDStatus IN (1, 2, 3) AND ii.IDStatus <> 5
      AND (p_ConfirmaTodos = 1 OR ii.Falta = 1 OR ii.ResultadoTeorico IS NOT NULL OR ii.ResultadoPratico IS NOT NULL);

    IF NOT EXISTS (SELECT 1 FROM V_PlanosExamesCandidatos WHERE IDPlanoExame = p_IDPlanoExame AND ResultadoConfirmado = 0) THEN
        UPDATE PlanoExame SET Status = 3 WHERE IDPlanoExame = p_IDPlanoExame;
    END IF;

    IF p_Cria2Chamada = 1 AND v_Chamada = 1
       AND EXISTS (SELECT 1 FROM V_PlanosExamesCandidatos WHERE IDPlanoExame = p_IDPlanoExame AND IDStatus = 4) THEN
        SET v_Segunda = (SELECT d.IDPlanoExame FROM PlanoExame o JOIN PlanoExame d
                           ON d.Ano = o.Ano AND d.IDEpoca = o.IDEpoca AND d.IDTipoExame = o.IDTipoExame AND d.IDTipoProva = o.IDTipoProva
                          AND d.IDDistrito = o.IDDistrito AND d.IDChamada = 2 AND d.Status = 1
                         WHERE o.IDPlanoExame = p_IDPlanoExame ORDER BY d.DataHoraExame LIMIT 1);
        IF v_Segunda IS NULL THEN
            INSERT INTO PlanoExame (IDPlanoNacionalExames, Ano, IDEpoca, IDChamada, IDTipoExame, IDTipoProva, IDDistrito, NumeroSessao,
                                    LocalExame, MoradaExame, DataHoraExame, DataInscricaoInicio, DataInscricaoFim, Vagas, Valor, Status, IDUser)
            SELECT (SELECT f.IDPlanoNacionalExames FROM PlanosNacionaisExames f WHERE f.Ano = o.Ano AND f.IDEpoca = o.IDEpoca AND f.IDChamada = 2
                    ORDER BY f.IDFase DESC LIMIT 1),
                   o.Ano, o.IDEpoca, 2, o.IDTipoExame, o.IDTipoProva, o.IDDistrito,
                   (SELECT COALESCE(MAX(x.NumeroSessao), 0) + 1 FROM PlanoExame x
                    WHERE x.Ano = o.Ano AND x.IDEpoca = o.IDEpoca AND x.IDChamada = 2 AND x.IDTipoExame = o.IDTipoExame
                      AND x.IDTipoProva = o.IDTipoProva AND x.IDDistrito = o.IDDistrito), o.LocalExame, o.MoradaExame,
                   o.DataHoraExame + INTERVAL 14 DAY, o.DataInscricaoInicio, o.DataInscricaoFim, o.Vagas, o.Valor, 1, p_IDAccount
            FROM PlanoExame o WHERE o.IDPlanoExame = p_IDPlanoExame;
            SET v_Segunda = LAST_INSERT_ID();
        END IF;
        INSERT INTO InscricoesItems (IDInscricao, IDPlanoExame, IDProduto, Valor, IDStatus, IDUser)
        SELECT c.IDInscricao, v_Segunda, ii.IDProduto, 0, 1, p_IDAccount
        FROM V_PlanosExamesCandidatos c JOIN InscricoesItems ii ON ii.IDInscricaoExames = c.IDInscricaoExames
        WHERE c.IDPlanoExame = p_IDPlanoExame AND c.IDStatus = 4
          AND NOT EXISTS (SELECT 1 FROM InscricoesItems x WHERE x.IDInscricao = c.IDInscricao AND x.IDPlanoExame = v_Segunda);
    END IF;
END //

DROP PROCEDURE IF EXISTS ConfirmarResultados //
CREATE PROCEDURE ConfirmarResultados(IN p_IDPlanoExame INT, IN p_IDAccount BIGINT, IN p_Cria2Chamada TINYINT(1))
BEGIN
    CALL EX_ConfirmarResultados(p_IDPlanoExame, p_IDAccount, p_Cria2Chamada, 1);
END //

DROP PROCEDURE IF EXISTS sph_UPDATE_ConfirmarResultados //
CREATE PROCEDURE sph_UPDATE_ConfirmarResultados(IN p_IDPlanoExame BIGINT, IN p_IdUser BIGINT, IN p_ConfirmaTodos TINYINT(1))
BEGIN
    CALL EX_ConfirmarResultados(p_IDPlanoExame, p_IdUser, 0, p_ConfirmaTodos);
END //

DELIMITER ;
