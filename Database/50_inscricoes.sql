-- Procedimentos de inscrições em exames e pagamentos.
USE inscricoes;
SET NAMES utf8mb4 COLLATE utf8mb4_unicode_ci;

-- Vistas para a ficha da entidade (EX_DevolveDadosEntidade): inscrições e sessões.
CREATE OR REPLACE VIEW V_EntidadeInscricoes AS
SELECT i.IDInscricao, i.IDEntidadeUtente AS IDEntidade, i.RefInscricaoNum AS RefInscricao, i.DataRecepcao,
       i.IDEntidadeRecepcao, er.NomeEntidade AS EntidadeRecepcao, i.DataInscricao, i.SabeLer, i.Ano, i.IDEpoca,
       ep.Texto AS Epoca, i.IDStatus, st.Texto AS Estado, i.IDNLiquidacao, i.IDMetodo, i.NDocPagamento
FROM Inscricoes i
LEFT JOIN Entidades er ON er.IDEntidade = i.IDEntidadeRecepcao
LEFT JOIN DropDowns ep ON ep.TipoDados = 13 AND ep.ID = i.IDEpoca
LEFT JOIN DropDowns st ON st.TipoDados = 70 AND st.ID = i.IDStatus;

CREATE OR REPLACE VIEW V_EntidadeInscricoesSessoes AS
SELECT ii.IDInscricaoExames, ii.IDInscricao, i.IDEntidadeUtente AS IDEntidade, ii.IDPlanoExame, pe.IDPlanoNacionalExames,
       pe.Ano, pe.IDEpoca, ep.Texto AS Epoca, pe.IDChamada, ch.Texto AS Chamada, pe.IDTipoExame, te.Descricao AS TipoExame,
       pe.IDTipoProva, tp.Descricao AS TipoProva, pe.IDDistrito, ds.Texto AS Distrito, pe.LocalExame,
       pe.MoradaExame, pe.DataHoraExame, DATE_FORMAT(pe.DataHoraExame, '%d-%m-%Y %H:%i') AS DataExame,
       ii.IDStatus, CASE WHEN i.IDStatus = 4 THEN 'Cancelada' ELSE st.Texto END AS Estado, ii.Valor
FROM InscricoesItems ii
JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao
JOIN PlanoExame pe ON pe.IDPlanoExame = ii.IDPlanoExame
LEFT JOIN TiposExame te ON te.IDTipoExame = pe.IDTipoExame
LEFT JOIN TiposProva tp ON tp.IDTipoProva = pe.IDTipoProva
LEFT JOIN DropDowns ep ON ep.TipoDados = 13 AND ep.ID = pe.IDEpoca
LEFT JOIN DropDowns ch ON ch.TipoDados = 14 AND ch.ID = pe.IDChamada
LEFT JOIN DropDowns ds ON ds.TipoDados = 1 AND ds.ID = pe.IDDistrito
LEFT JOIN DropDowns st ON st.TipoDados = 71 AND st.ID = ii.IDStatus;

DELIMITER //

-- Motivo por que a entidade não se pode inscrever em exame (NULL: pode).
DROP FUNCTION IF EXISTS INS_MotivoEntidadeNaoInscreve //
CREATE FUNCTION INS_MotivoEntidadeNaoInscreve(p_IDEntidade BIGINT) RETURNS VARCHAR(200)
READS SQL DATA
BEGIN
    DECLARE v_Eliminado, v_IDDI INT;
    DECLARE v_NDoc VARCHAR(30);
    DECLARE v_Existe INT DEFAULT 0;
    SELECT 1, Eliminado, IDDI, NDocDI INTO v_Existe, v_Eliminado, v_IDDI, v_NDoc FROM Entidades WHERE IDEntidade = p_IDEntidade;
    IF v_Existe = 0 THEN RETURN 'A entidade não existe.'; END IF;
    IF v_Eliminado = 1 THEN RETURN 'A entidade foi eliminada e não se pode inscrever em exame.'; END IF;
    IF v_IDDI IS NULL OR IFNULL(v_NDoc, '') = '' THEN
        RETURN 'Complete os dados do documento de identificação antes de se inscrever em exame.';
    END IF;
    RETURN NULL;
END //

-- Número de processos de infracção em curso (estado não fechado) da entidade.
DROP FUNCTION IF EXISTS INS_ProcessosInfracaoEmCurso //
CREATE FUNCTION INS_ProcessosInfracaoEmCurso(p_IDEntidade BIGINT) RETURNS INT
READS SQL DATA
BEGIN
    RETURN (SELECT COUNT(*) FROM INF_Processos p JOIN INF_EstadosProcesso e ON e.IDEstado = p.IDEstado
            WHERE p.IDEntidadeInfractora = p_IDEntidade AND e.Fechado = 0);
END //

-- Preço de uma sessão sem imposto: o da sessão, senão o do produto do tipo de exame, senão o do produto dado.
DROP FUNCTION IF EXISTS INS_PrecoSessao //
CREATE FUNCTION INS_PrecoSessao(p_IDPlanoExame INT, p_IDProduto INT) RETURNS DECIMAL(10,2)
READS SQL DATA
BEGIN
    RETURN COALESCE((SELECT COALESCE(pe.Valor, ps.Valor) FROM PlanoExame pe
                     LEFT JOIN TiposExame te ON te.IDTipoExame = pe.IDTipoExame
                     LEFT JOIN ProdutosServicos ps ON ps.IDProduto = te.IDProduto
                     WHERE pe.IDPlanoExame = p_IDPlanoExame),
                    (SELECT Valor FROM ProdutosServicos WHERE IDProduto = p_IDProduto), 0);
END //

-- Taxa de imposto (%) de um produto.
DROP FUNCTION IF EXISTS INS_TaxaProduto //
CREATE FUNCTION INS_TaxaProduto(p_IDProduto INT) RETURNS DECIMAL(5,2)
READS SQL DATA
BEGIN
    RETURN COALESCE((SELECT i.Taxa FROM ProdutosServicos ps JOIN Impostos i ON i.IDImposto = ps.IDImpostos
                     WHERE ps.IDProduto = p_IDProduto), 0);
END //

-- Data de um elemento xs:dateTime ("2026-12-15T14:30:00.123+00:00"); NULL quando vazio.
DROP FUNCTION IF EXISTS INS_XmlData //
CREATE FUNCTION INS_XmlData(p_Texto VARCHAR(50)) RETURNS DATETIME
DETERMINISTIC
BEGIN
    IF p_Texto IS NULL OR p_Texto = '' THEN RETURN NULL; END IF;
    RETURN STR_TO_DATE(LEFT(REPLACE(p_Texto, 'T', ' '), 19), '%Y-%m-%d %H:%i:%s');
END //

-- O i-ésimo valor (ids, sem espaços) dos elementos do caminho em todo o documento, seja qual for a forma:
-- elementos irmãos ou um por linha (<ItemsExame> de DataSet.GetXml()).
DROP FUNCTION IF EXISTS INS_XmlItem //
CREATE FUNCTION INS_XmlItem(p_XML LONGTEXT, p_Caminho VARCHAR(100), p_i INT) RETURNS VARCHAR(100)
DETERMINISTIC
RETURN NULLIF(SUBSTRING_INDEX(SUBSTRING_INDEX(TRIM(ExtractValue(p_XML, p_Caminho)), ' ', p_i), ' ', -1), '') //

-- Lugares livres de uma sessão: vagas menos as inscrições não canceladas.
DROP FUNCTION IF EXISTS INS_VagasLivres //
CREATE FUNCTION INS_VagasLivres(p_IDPlanoExame INT) RETURNS INT
READS SQL DATA
BEGIN
    RETURN (SELECT pe.Vagas - (SELECT COUNT(*) FROM InscricoesItems ii JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao
                               WHERE ii.IDPlanoExame = pe.IDPlanoExame AND i.IDStatus IN (1, 2, 3) AND ii.IDStatus <> 5)
            FROM PlanoExame pe WHERE pe.IDPlanoExame = p_IDPlanoExame);
END //

-- Grava uma inscrição (nova quando p_IDInscricao é 0/NULL) e as sessões (IDPlanoExame) do XML.
-- Erros "100" (já inscrito), "200" (menos da idade mínima) e "300" (sem vagas / sessão fechada).
DROP PROCEDURE IF EXISTS INS_GravaInscricao //
CREATE PROCEDURE INS_GravaInscricao(IN p_IDInscricao BIGINT, IN p_IDApplication INT, IN p_RefInscricaoNum VARCHAR(30),
    IN p_IDEntidadeUtente BIGINT, IN p_IDEntidadeRecepcao BIGINT, IN p_IDEntidadeRecolhaDados BIGINT, IN p_IDEntidadeEmissora BIGINT,
    IN p_IDContrato INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_DataInscricao DATETIME, IN p_DataRecepcao DATETIME,
    IN p_DataRecolhaDados DATETIME, IN p_NumeroCartaCacador VARCHAR(30), IN p_SabeLer TINYINT, IN p_IDServicoNucleo INT,
    IN p_IDDistrito INT, IN p_IDMetodo INT, IN p_NDocPagamento VARCHAR(50), IN p_IDNLiquidacao BIGINT, IN p_IDStatus INT,
    IN p_IDStatusItem INT, IN p_IDUser BIGINT, IN p_XML LONGTEXT, OUT p_Novo BIGINT)
BEGIN
    DECLARE v_n, v_i, v_Plano, v_Idade INT;
    DECLARE v_Nasc DATE;
    DECLARE v_Msg VARCHAR(200);

    IF NOT EXISTS (SELECT 1 FROM Entidades WHERE IDEntidade = p_IDEntidadeUtente) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Entidade inexistente.';
    END IF;
    SET v_Nasc = (SELECT DtNascimento FROM Entidades WHERE IDEntidade = p_IDEntidadeUtente);
    SET v_Idade = (SELECT CAST(ValorDefault AS SIGNED) FROM ValoresDefault WHERE NomeDefault = 'IDADEMINIMA');
    IF v_Nasc IS NOT NULL AND TIMESTAMPDIFF(YEAR, v_Nasc, CURDATE()) < v_Idade THEN
        SET v_Msg = CONCAT('200 - O candidato tem menos de ', v_Idade, ' anos.');
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = v_Msg;
    END IF;

    SET v_n = ExtractValue(p_XML, 'count(//IDPlanoExame)');
    SET v_i = 1;
    WHILE v_i <= v_n DO
        SET v_Plano = INS_XmlItem(p_XML, '//IDPlanoExame', v_i);
        IF NOT EXISTS (SELECT 1 FROM PlanoExame WHERE IDPlanoExame = v_Plano AND Status = 1) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '300 - A sessão de exame não está aberta a inscrições.';
        END IF;
        IF EXISTS (SELECT 1 FROM InscricoesItems ii JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao
                   JOIN PlanoExame a ON a.IDPlanoExame = ii.IDPlanoExame
                   JOIN PlanoExame b ON b.IDPlanoExame = v_Plano
                   WHERE i.IDEntidadeUtente = p_IDEntidadeUtente AND i.IDStatus IN (1, 2, 3) AND ii.IDStatus = 1
                     AND i.IDInscricao <> IFNULL(p_IDInscricao, 0)
                     AND a.Ano = b.Ano AND a.IDEpoca = b.IDEpoca AND a.IDChamada = b.IDChamada
                     AND a.IDTipoExame = b.IDTipoExame AND a.IDTipoProva = b.IDTipoProva) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 - O candidato já está inscrito no exame pretendido.';
        END IF;
        IF INS_VagasLivres(v_Plano) <= 0 THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '300 - Não existem vagas na sessão de exame.';
        END IF;
        SET v_i = v_i + 1;
    END WHILE;
    SET v_Plano = INS_XmlItem(p_XML, '//IDPlanoExame', 1);

    IF IFNULL(p_IDInscricao, 0) > 0 THEN
        UPDATE Inscricoes SET IDEntidadeRecepcao = IFNULL(p_IDEntidadeRecepcao, IDEntidadeRecepcao),
               IDEntidadeRecolhaDados = IFNULL(p_IDEntidadeRecolhaDados, IDEntidadeRecolhaDados),
               DataRecepcao = IFNULL(p_DataRecepcao, DataRecepcao), SabeLer = IFNULL(p_SabeLer, SabeLer),
               NumeroCartaCacador = IFNULL(p_NumeroCartaCacador, NumeroCartaCacador),
               IDNLiquidacao = IFNULL(NULLIF(p_IDNLiquidacao, 0), IDNLiquidacao), IDStatus = IFNULL(NULLIF(p_IDStatus, 0), IDStatus),
               IDUserAlteracao = p_IDUser, DataAlteracao = NOW()
        WHERE IDInscricao = p_IDInscricao;
        SET p_Novo = p_IDInscricao;
    ELSE
        INSERT INTO Inscricoes (RefInscricaoNum, IDApplication, IDEntidadeUtente, IDEntidadeRecepcao, IDEntidadeRecolhaDados,
            IDEntidadeEmissora, IDContrato, Ano, IDEpoca, DataInscricao, DataRecepcao, DataRecolhaDados, NumeroCartaCacador,
            SabeLer, IDServicoNucleo, IDDistrito, IDMetodo, NDocPagamento, IDNLiquidacao, IDStatus, IDUser)
        SELECT NULLIF(p_RefInscricaoNum, ''), p_IDApplication, p_IDEntidadeUtente, p_IDEntidadeRecepcao, p_IDEntidadeRecolhaDados,
            p_IDEntidadeEmissora, NULLIF(p_IDContrato, 0), COALESCE(NULLIF(p_Ano, 0), pe.Ano), COALESCE(NULLIF(p_IDEpoca, 0), pe.IDEpoca),
            IFNULL(p_DataInscricao, NOW()), p_DataRecepcao, p_DataRecolhaDados, NULLIF(p_NumeroCartaCacador, ''),
            IFNULL(p_SabeLer, 1), NULLIF(p_IDServicoNucleo, 0), COALESCE(NULLIF(p_IDDistrito, 0), pe.IDDistrito), NULLIF(p_IDMetodo, 0),
            NULLIF(p_NDocPagamento, ''), NULLIF(p_IDNLiquidacao, 0), IFNULL(NULLIF(p_IDStatus, 0), 1), p_IDUser
        FROM (SELECT 1) d LEFT JOIN PlanoExame pe ON pe.IDPlanoExame = v_Plano;
        SET p_Novo = LAST_INSERT_ID();
        UPDATE Inscricoes SET RefInscricaoNum = CONCAT(YEAR(NOW()), '/', LPAD(p_Novo, 6, '0'))
        WHERE IDInscricao = p_Novo AND RefInscricaoNum IS NULL;
    END IF;

    SET v_i = 1;
    WHILE v_i <= v_n DO
        SET v_Plano = INS_XmlItem(p_XML, '//IDPlanoExame', v_i);
        INSERT INTO InscricoesItems (IDInscricao, IDPlanoExame, IDProduto, Valor, IDStatus, IDUser)
        SELECT p_Novo, v_Plano, te.IDProduto, INS_PrecoSessao(v_Plano, NULL), IFNULL(NULLIF(p_IDStatusItem, 0), 1), p_IDUser
        FROM PlanoExame pe LEFT JOIN TiposExame te ON te.IDTipoExame = pe.IDTipoExame
        WHERE pe.IDPlanoExame = v_Plano
          AND NOT EXISTS (SELECT 1 FROM InscricoesItems x WHERE x.IDInscricao = p_Novo AND x.IDPlanoExame = v_Plano);
        SET v_i = v_i + 1;
    END WHILE;
END //

-- Ordem de pagamento (por pagar) das sessões de uma inscrição; o imposto é o do produto TAXABILHETE.
DROP PROCEDURE IF EXISTS INS_CriaOrdemLiquidacao //
CREATE PROCEDURE INS_CriaOrdemLiquidacao(IN p_IDInscricao BIGINT, IN p_IDEntidadeReceptora BIGINT, IN p_IDUser BIGINT, OUT p_IDNLiquidacao BIGINT)
BEGIN
    DECLARE v_Produto INT DEFAULT (SELECT CAST(ValorDefault AS SIGNED) FROM ValoresDefault WHERE NomeDefault = 'TAXABILHETE');
    DECLARE v_Taxa DECIMAL(5,2) DEFAULT INS_TaxaProduto(v_Produto);

    INSERT INTO OrdensLiquidacao (IDEntidadeUtente, IDEntidadeReceptora, DataResumoOL, PrestServDataVencimento, EntidadeMB, IDStatus, IDUser)
    SELECT IDEntidadeUtente, IFNULL(p_IDEntidadeReceptora, IDEntidadeRecepcao), NOW(), CURDATE() + INTERVAL 10 DAY,
           (SELECT Texto FROM DropDowns WHERE TipoDados = 6 ORDER BY ID LIMIT 1), 1, p_IDUser
    FROM Inscricoes WHERE IDInscricao = p_IDInscricao;
    SET p_IDNLiquidacao = LAST_INSERT_ID();
    INSERT INTO OrdensLiquidacaoItems (IDNLiquidacao, IDProduto, Descricao, Quantidade, Valor, Taxa, ValorImposto)
    SELECT p_IDNLiquidacao, ii.IDProduto,
           CONCAT(te.Descricao, ' - ', tp.Descricao, ' - ', DATE_FORMAT(pe.DataHoraExame, '%d-%m-%Y %H:%i'), ' (', pe.LocalExame, ')'),
           1, ii.Valor, v_Taxa, ROUND(ii.Valor * v_Taxa / 100, 2)
    FROM InscricoesItems ii JOIN PlanoExame pe ON pe.IDPlanoExame = ii.IDPlanoExame
    LEFT JOIN TiposExame te ON te.IDTipoExame = pe.IDTipoExame LEFT JOIN TiposProva tp ON tp.IDTipoProva = pe.IDTipoProva
    WHERE ii.IDInscricao = p_IDInscricao AND ii.IDStatus <> 5;
    UPDATE OrdensLiquidacao o
    JOIN (SELECT SUM(Valor) v, SUM(ValorImposto) t FROM OrdensLiquidacaoItems WHERE IDNLiquidacao = p_IDNLiquidacao) s
    SET o.ValorSemImposto = IFNULL(s.v, 0), o.ValorImposto = IFNULL(s.t, 0), o.ValorTotal = IFNULL(s.v, 0) + IFNULL(s.t, 0),
        o.ReferenciaMB = LPAD(o.IDNLiquidacao, 9, '0')
    WHERE o.IDNLiquidacao = p_IDNLiquidacao;
    UPDATE Inscricoes SET IDNLiquidacao = p_IDNLiquidacao WHERE IDInscricao = p_IDInscricao;
END //

-- Inscrição completa do portal: inscrição e sessão (XML <ItemsExame>), ordem de pagamento e documentos
-- (XML <Files><File>, ficheiros em base64). Devolve o IDInscricao.
DROP PROCEDURE IF EXISTS spr_INSERT_COMPLETE_ExameInscricao //
CREATE PROCEDURE spr_INSERT_COMPLETE_ExameInscricao(IN p_IdUser BIGINT, IN p_XML LONGTEXT, IN p_XmlFiles LONGTEXT, OUT p_RETURN_VALUE INT)
BEGIN
    DECLARE v_ID, v_OL BIGINT;
    DECLARE v_n, v_i INT;
    DECLARE v_Nome VARCHAR(255);
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;

    START TRANSACTION;
    CALL INS_GravaInscricao(0, NULLIF(ExtractValue(p_XML, '/ItemsExame/IDApplication'), ''), NULL,
        ExtractValue(p_XML, '/ItemsExame/IDEntidadeUtente'), NULLIF(ExtractValue(p_XML, '/ItemsExame/IDEntidadeRecepcao'), ''),
        NULLIF(ExtractValue(p_XML, '/ItemsExame/IDEntidadeRecolhaDados'), ''), NULLIF(ExtractValue(p_XML, '/ItemsExame/IDEntidadeEmissora'), ''),
        NULL, NULL, NULL, NOW(), INS_XmlData(ExtractValue(p_XML, '/ItemsExame/DataRecepcao')), NOW(),
        ExtractValue(p_XML, '/ItemsExame/NumeroCartaCacador'), ExtractValue(p_XML, '/ItemsExame/SabeLer') <> 'false',
        NULLIF(ExtractValue(p_XML, '/ItemsExame/IDServicoNucleo'), ''), NULL, NULLIF(ExtractValue(p_XML, '/ItemsExame/IDMetodo'), ''),
        ExtractValue(p_XML, '/ItemsExame/NDocPagamento'), NULL, 1, 1, p_IdUser, p_XML, v_ID);
    CALL INS_CriaOrdemLiquidacao(v_ID, NULL, p_IdUser, v_OL);

    SET v_n = IFNULL(ExtractValue(p_XmlFiles, 'count(/Files/File)'), 0);
    SET v_i = 1;
    WHILE v_i <= v_n DO
        SET v_Nome = ExtractValue(p_XmlFiles, CONCAT('/Files/File[', v_i, ']/FileName'));
        IF v_Nome <> '' THEN
            INSERT INTO InscricoesDocumentos (IDInscricao, IDEntidade, TabelaTipoDoc, IDTipoDocumento, FileName, FileType, Ficheiro, DataEmissao, IDUser)
            VALUES (v_ID, IFNULL(NULLIF(ExtractValue(p_XmlFiles, CONCAT('/Files/File[', v_i, ']/IdEntidade')), ''),
                                 ExtractValue(p_XML, '/ItemsExame/IDEntidadeUtente')),
                    ExtractValue(p_XmlFiles, CONCAT('/Files/File[', v_i, ']/TableName')),
                    ExtractValue(p_XmlFiles, CONCAT('/Files/File[', v_i, ']/IdFileType')), v_Nome,
                    ExtractValue(p_XmlFiles, CONCAT('/Files/File[', v_i, ']/ExtensaoFile')),
                    FROM_BASE64(ExtractValue(p_XmlFiles, CONCAT('/Files/File[', v_i, ']/FileData'))),
                    INS_XmlData(ExtractValue(p_XmlFiles, CONCAT('/Files/File[', v_i, ']/DataEmissao'))), p_IdUser);
        END IF;
        SET v_i = v_i + 1;
    END WHILE;
    COMMIT;
    SET p_RETURN_VALUE = v_ID;
END //

-- Inscrição (InsertInscricao envia RefInscricaoNum/IDContrato/DataInscricao/IDServicoNucleo;
-- InsertInscricao_New envia IDDistrito): devolve o IDInscricao; p_dbError = 0 quando gravou.
DROP PROCEDURE IF EXISTS USPInscricoes //
CREATE PROCEDURE USPInscricoes(IN p_IDInscricao BIGINT, IN p_RefInscricaoNum VARCHAR(30), IN p_IDEntidadeUtente BIGINT,
    IN p_IDEntidadeRecepcao BIGINT, IN p_IDEntidadeRecolhaDados BIGINT, IN p_IDContrato INT, IN p_Ano INT, IN p_IDEpoca INT,
    IN p_DataInscricao DATETIME, IN p_DataRecepcao DATETIME, IN p_DataRecolhaDados DATETIME, IN p_NumeroCartaCacador VARCHAR(30),
    IN p_SabeLer TINYINT, IN p_IDServicoNucleo INT, IN p_IDDistrito INT, IN p_IDNLiquidacao BIGINT, IN p_IDStatus INT,
    IN p_IDStatusItem INT, IN p_IDUser BIGINT, IN p_XML LONGTEXT, OUT p_dbError TINYINT, OUT p_RETURN_VALUE INT)
BEGIN
    DECLARE v_ID BIGINT;
    SET p_dbError = 1;
    CALL INS_GravaInscricao(p_IDInscricao, NULL, p_RefInscricaoNum, p_IDEntidadeUtente, p_IDEntidadeRecepcao, p_IDEntidadeRecolhaDados,
        NULL, p_IDContrato, p_Ano, p_IDEpoca, p_DataInscricao, p_DataRecepcao, p_DataRecolhaDados, p_NumeroCartaCacador, p_SabeLer,
        p_IDServicoNucleo, p_IDDistrito, NULL, NULL, p_IDNLiquidacao, p_IDStatus, p_IDStatusItem, p_IDUser, p_XML, v_ID);
    SET p_dbError = 0;
    SET p_RETURN_VALUE = v_ID;
    UPDATE Inscricoes SET DataAlteracao = NOW() WHERE IDInscricao = v_ID;
END //

DROP PROCEDURE IF EXISTS USPInscricoes_New //
CREATE PROCEDURE USPInscricoes_New(IN p_IDApplication INT, IN p_IDInscricao BIGINT, IN p_IDEntidadeUtente BIGINT,
    IN p_IDEntidadeRecepcao BIGINT, IN p_IDEntidadeRecolhaDados BIGINT, IN p_Ano INT, IN p_IDEpoca INT,
    IN p_DataRecepcao DATETIME, IN p_DataRecolhaDados DATETIME, IN p_NumeroCartaCacador VARCHAR(30), IN p_SabeLer TINYINT,
    IN p_IDServicoNucleo INT, IN p_IDNLiquidacao BIGINT, IN p_IDStatus INT, IN p_IDStatusItem INT, IN p_IDUser BIGINT,
    IN p_XML LONGTEXT, OUT p_dbError TINYINT, OUT p_RETURN_VALUE INT)
BEGIN
    DECLARE v_ID BIGINT;
    SET p_dbError = 1;
    CALL INS_GravaInscricao(p_IDInscricao, p_IDApplication, NULL, p_IDEntidadeUtente, p_IDEntidadeRecepcao, p_IDEntidadeRecolhaDados,
        NULL, NULL, p_Ano, p_IDEpoca, NULL, p_DataRecepcao, p_DataRecolhaDados, p_NumeroCartaCacador, p_SabeLer,
        p_IDServicoNucleo, NULL, NULL, NULL, p_IDNLiquidacao, p_IDStatus, p_IDStatusItem, p_IDUser, p_XML, v_ID);
    SET p_dbError = 0;
    SET p_RETURN_VALUE = v_ID;
END //

-- Ordem de pagamento para as inscrições do XML (elementos IDInscricao): devolve o IDNLiquidacao.
DROP PROCEDURE IF EXISTS USPOrdensLiquidacaoOnInscricoes //
CREATE PROCEDURE USPOrdensLiquidacaoOnInscricoes(IN p_IDEntidadeReceptora INT, IN p_IDEntidadeRecDados INT, IN p_DataResumoOL DATETIME,
    IN p_UtenteDataPagamento DATETIME, IN p_UtenteIDModoPagamento INT, IN p_UtenteNumeroDocPagamento VARCHAR(50),
    IN p_UtenteIDZonaInterBancaria INT, IN p_PrestServDataVencimento DATETIME, IN p_PrestServDataRecebimento DATETIME,
    IN p_PrestServIDModoPagamento INT, IN p_PrestServNumeroDocPagamento INT, IN p_PrestServBancoCheques INT,
    IN p_PrestServIDZonaInterbanc INT, IN p_PrestServNIB VARCHAR(50), IN p_XML LONGTEXT, IN p_IDStatus INT, IN p_IDUser BIGINT,
    OUT p_dbError TINYINT, OUT p_RETURN_VALUE INT)
BEGIN
    DECLARE v_OL, v_Insc BIGINT;
    DECLARE v_n, v_i INT;
    DECLARE v_Taxa DECIMAL(5,2) DEFAULT INS_TaxaProduto((SELECT CAST(ValorDefault AS SIGNED) FROM ValoresDefault WHERE NomeDefault = 'TAXABILHETE'));
    SET p_dbError = 1;
    SET v_n = ExtractValue(p_XML, 'count(//IDInscricao)');
    IF v_n = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Não foram indicadas inscrições para a ordem de pagamento.';
    END IF;
    INSERT INTO OrdensLiquidacao (IDEntidadeUtente, IDEntidadeReceptora, IDEntidadeRecDados, DataResumoOL, UtenteDataPagamento,
        UtenteIDModoPagamento, UtenteNumeroDocPagamento, UtenteIDZonaInterBancaria, PrestServDataVencimento, PrestServDataRecebimento,
        PrestServIDModoPagamento, PrestServNumeroDocPagamento, PrestServBancoCheques, PrestServIDZonaInterbanc, PrestServNIB,
        EntidadeMB, IDStatus, IDUser)
    SELECT IDEntidadeUtente, p_IDEntidadeReceptora, p_IDEntidadeRecDados, IFNULL(p_DataResumoOL, NOW()), p_UtenteDataPagamento,
        p_UtenteIDModoPagamento, p_UtenteNumeroDocPagamento, p_UtenteIDZonaInterBancaria, p_PrestServDataVencimento,
        p_PrestServDataRecebimento, p_PrestServIDModoPagamento, p_PrestServNumeroDocPagamento, p_PrestServBancoCheques,
        p_PrestServIDZonaInterbanc, p_PrestServNIB, (SELECT Texto FROM DropDowns WHERE TipoDados = 6 ORDER BY ID LIMIT 1),
        IFNULL(NULLIF(p_IDStatus, 0), 1), p_IDUser
    FROM Inscricoes WHERE IDInscricao = INS_XmlItem(p_XML, '//IDInscricao', 1);
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Inscrição inexistente.';
    END IF;
    SET v_OL = LAST_INSERT_ID();
    SET v_i = 1;
    WHILE v_i <= v_n DO
        SET v_Insc = INS_XmlItem(p_XML, '//IDInscricao', v_i);
        INSERT INTO OrdensLiquidacaoItems (IDNLiquidacao, IDProduto, Descricao, Quantidade, Valor, Taxa, ValorImposto)
        SELECT v_OL, ii.IDProduto, CONCAT('Inscrição ', i.RefInscricaoNum, ' - sessão ', ii.IDPlanoExame), 1, ii.Valor, v_Taxa,
               ROUND(ii.Valor * v_Taxa / 100, 2)
        FROM InscricoesItems ii JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao
        WHERE ii.IDInscricao = v_Insc AND ii.IDStatus <> 5;
        UPDATE Inscricoes SET IDNLiquidacao = v_OL WHERE IDInscricao = v_Insc;
        SET v_i = v_i + 1;
    END WHILE;
    UPDATE OrdensLiquidacao o
    JOIN (SELECT SUM(Valor) v, SUM(ValorImposto) t FROM OrdensLiquidacaoItems WHERE IDNLiquidacao = v_OL) s
    SET o.ValorSemImposto = IFNULL(s.v, 0), o.ValorImposto = IFNULL(s.t, 0), o.ValorTotal = IFNULL(s.v, 0) + IFNULL(s.t, 0),
        o.ReferenciaMB = LPAD(o.IDNLiquidacao, 9, '0')
    WHERE o.IDNLiquidacao = v_OL;
    SET p_dbError = 0;
    SET p_RETURN_VALUE = v_OL;
    SELECT v_OL AS IDNLiquidacao;
END //

-- Actualiza a recepção e o pagamento (ordem de pagamento) de uma inscrição.
DROP PROCEDURE IF EXISTS USPUpdateInscricaoOrdemLiquidacao //
CREATE PROCEDURE USPUpdateInscricaoOrdemLiquidacao(IN p_IDInscricao BIGINT, IN p_IDNLiquidacao BIGINT, IN p_RefInscricaoNum VARCHAR(30),
    IN p_IDEntidadeRecepcao BIGINT, IN p_DataInscricao DATETIME, IN p_DataRecepcao DATETIME, IN p_SabeLer TINYINT,
    IN p_IDServicoNucleo INT, IN p_UtenteIDModoPagamento INT, IN p_UtenteNumeroDocPagamento VARCHAR(50),
    IN p_UtenteIDZonaInterBancaria INT, IN p_IDUser VARCHAR(50))
BEGIN
    UPDATE OrdensLiquidacao SET UtenteIDModoPagamento = p_UtenteIDModoPagamento, UtenteNumeroDocPagamento = p_UtenteNumeroDocPagamento,
           UtenteIDZonaInterBancaria = NULLIF(p_UtenteIDZonaInterBancaria, 0), IDEntidadeReceptora = IFNULL(p_IDEntidadeRecepcao, IDEntidadeReceptora)
    WHERE IDNLiquidacao = p_IDNLiquidacao;
    UPDATE Inscricoes SET IDNLiquidacao = p_IDNLiquidacao, RefInscricaoNum = IFNULL(NULLIF(p_RefInscricaoNum, ''), RefInscricaoNum),
           IDEntidadeRecepcao = p_IDEntidadeRecepcao, DataInscricao = IFNULL(p_DataInscricao, DataInscricao), DataRecepcao = p_DataRecepcao,
           SabeLer = IFNULL(p_SabeLer, SabeLer), IDServicoNucleo = IFNULL(NULLIF(p_IDServicoNucleo, 0), IDServicoNucleo),
           IDMetodo = p_UtenteIDModoPagamento, NDocPagamento = p_UtenteNumeroDocPagamento,
           IDUserAlteracao = CAST(p_IDUser AS SIGNED), DataAlteracao = NOW()
    WHERE IDInscricao = p_IDInscricao;
END //

-- Anula uma inscrição, as suas sessões e a ordem de pagamento por pagar.
DROP PROCEDURE IF EXISTS GEC_UPDATE_AnulaInscricao //
CREATE PROCEDURE GEC_UPDATE_AnulaInscricao(IN p_IDInscricao BIGINT, IN p_IDUser BIGINT)
BEGIN
    UPDATE OrdensLiquidacao o JOIN Inscricoes i ON i.IDNLiquidacao = o.IDNLiquidacao
    SET o.IDStatus = 3 WHERE i.IDInscricao = p_IDInscricao AND o.IDStatus = 1;
    UPDATE InscricoesItems SET IDStatus = 5 WHERE IDInscricao = p_IDInscricao AND IDStatus = 1;
    UPDATE Inscricoes SET IDStatus = 4, IDUserAlteracao = p_IDUser, DataAlteracao = NOW()
    WHERE IDInscricao = p_IDInscricao AND IDStatus <> 4;
END //

-- Elimina uma inscrição com as sessões, os documentos e a ordem de pagamento por pagar.
DROP PROCEDURE IF EXISTS DeleteInscricao //
CREATE PROCEDURE DeleteInscricao(IN p_IDInscricao BIGINT)
BEGIN
    DELETE o FROM OrdensLiquidacao o JOIN Inscricoes i ON i.IDNLiquidacao = o.IDNLiquidacao
    WHERE i.IDInscricao = p_IDInscricao AND o.IDStatus = 1
      AND NOT EXISTS (SELECT 1 FROM Inscricoes x WHERE x.IDNLiquidacao = o.IDNLiquidacao AND x.IDInscricao <> p_IDInscricao);
    DELETE FROM InscricoesDocumentos WHERE IDInscricao = p_IDInscricao;
    DELETE FROM Inscricoes WHERE IDInscricao = p_IDInscricao;
END //

-- Sessões de exame abertas (estado planeado, exame por realizar) de um tipo de exame e prova, num
-- distrito (-1: todos). DataExameSup/DataExameInf: início e fim (exclusive) das inscrições.
DROP PROCEDURE IF EXISTS GEC_SELECT_Exames //
CREATE PROCEDURE GEC_SELECT_Exames(IN p_IDDistrito INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT, IN p_IDApplication INT)
BEGIN
    SELECT pe.IDPlanoExame, pe.IDDistrito, ds.Texto AS Distrito, pe.LocalExame AS Localidade, pe.MoradaExame AS Morada,
           pe.DataHoraExame AS DataHora, CAST(pe.DataInscricaoInicio AS DATETIME) AS DataExameSup,
           CAST(pe.DataInscricaoFim AS DATETIME) AS DataExameInf,
           CAST(pe.Vagas - IFNULL(o.Ocupadas, 0) AS INT) AS Vagas, CAST(IFNULL(o.PorPagar, 0) AS INT) AS VagasPendentes,
           pe.Ano, ep.Texto AS Epoca, ch.Texto AS Chamada, tp.Descricao AS TipoProva, pe.IDEpoca, pe.IDChamada,
           pe.IDTipoExame, pe.IDTipoProva, te.Descricao AS TipoExame
    FROM PlanoExame pe
    JOIN TiposExame te ON te.IDTipoExame = pe.IDTipoExame
    LEFT JOIN TiposProva tp ON tp.IDTipoProva = pe.IDTipoProva
    LEFT JOIN DropDowns ds ON ds.TipoDados = 1 AND ds.ID = pe.IDDistrito
    LEFT JOIN DropDowns ep ON ep.TipoDados = 13 AND ep.ID = pe.IDEpoca
    LEFT JOIN DropDowns ch ON ch.TipoDados = 14 AND ch.ID = pe.IDChamada
    LEFT JOIN (SELECT ii.IDPlanoExame, COUNT(*) AS Ocupadas, SUM(i.IDStatus = 1) AS PorPagar
               FROM InscricoesItems ii JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao
               WHERE i.IDStatus IN (1, 2, 3) AND ii.IDStatus <> 5 GROUP BY ii.IDPlanoExame) o ON o.IDPlanoExame = pe.IDPlanoExame
    WHERE pe.Status = 1 AND pe.DataHoraExame > NOW()
      AND (IFNULL(p_IDDistrito, -1) <= 0 OR pe.IDDistrito = p_IDDistrito)
      AND (IFNULL(p_IDTipoExame, -1) <= 0 OR pe.IDTipoExame = p_IDTipoExame)
      AND (IFNULL(p_IDTipoProva, -1) <= 0 OR pe.IDTipoProva = p_IDTipoProva)
      AND (p_IDApplication IS NULL OR te.IDApplication IS NULL OR te.IDApplication = p_IDApplication)
    ORDER BY ds.Texto, pe.DataHoraExame, pe.IDPlanoExame;
END //

-- Valor a pagar (com o imposto do produto p_IDProduto) das sessões do XML (<ItemsExame><IDPlanoExame>);
-- as sessões em que a entidade já está inscrita não se pagam outra vez.
DROP PROCEDURE IF EXISTS DevolveValorProduto //
CREATE PROCEDURE DevolveValorProduto(IN p_XML LONGTEXT, IN p_IDProduto INT, IN p_IdEntidade BIGINT, OUT p_ValorPagar DOUBLE)
BEGIN
    DECLARE v_n, v_i, v_Plano INT;
    SET p_ValorPagar = 0;
    SET v_n = ExtractValue(p_XML, 'count(//IDPlanoExame)');
    IF v_n = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Não foi indicada nenhuma sessão de exame.';
    END IF;
    SET v_i = 1;
    WHILE v_i <= v_n DO
        SET v_Plano = INS_XmlItem(p_XML, '//IDPlanoExame', v_i);
        IF NOT EXISTS (SELECT 1 FROM InscricoesItems ii JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao
                       WHERE ii.IDPlanoExame = v_Plano AND i.IDEntidadeUtente = p_IdEntidade AND i.IDStatus IN (1, 2, 3) AND ii.IDStatus <> 5) THEN
            SET p_ValorPagar = p_ValorPagar + INS_PrecoSessao(v_Plano, p_IDProduto)
                             + ROUND(INS_PrecoSessao(v_Plano, p_IDProduto) * INS_TaxaProduto(p_IDProduto) / 100, 2);
        END IF;
        SET v_i = v_i + 1;
    END WHILE;
END //

-- Taxa de imposto (%) de um produto.
DROP PROCEDURE IF EXISTS GEC_SELECT_GetTaxa //
CREATE PROCEDURE GEC_SELECT_GetTaxa(IN p_IDProduto VARCHAR(20), OUT p_TAXA DOUBLE)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM ProdutosServicos WHERE IDProduto = p_IDProduto) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Produto inexistente.';
    END IF;
    SET p_TAXA = INS_TaxaProduto(p_IDProduto);
END //

-- Pagamentos pendentes (ordens de pagamento por pagar) de uma entidade.
DROP PROCEDURE IF EXISTS GEC_PAGAMENTOS_PENDENTES //
CREATE PROCEDURE GEC_PAGAMENTOS_PENDENTES(IN p_IDEntidade INT)
BEGIN
    SELECT o.IDNLiquidacao AS `N.º Ordem`, DATE_FORMAT(o.DataRegisto, '%d-%m-%Y') AS `Data`,
           (SELECT GROUP_CONCAT(RefInscricaoNum SEPARATOR ', ') FROM Inscricoes WHERE IDNLiquidacao = o.IDNLiquidacao) AS `Inscrição`,
           (SELECT GROUP_CONCAT(Descricao SEPARATOR '; ') FROM OrdensLiquidacaoItems WHERE IDNLiquidacao = o.IDNLiquidacao) AS `Descrição`,
           o.EntidadeMB AS `Entidade`, o.ReferenciaMB AS `Referência`, o.ValorTotal AS `Valor`,
           DATE_FORMAT(o.PrestServDataVencimento, '%d-%m-%Y') AS `Data Limite`
    FROM OrdensLiquidacao o
    WHERE o.IDEntidadeUtente = p_IDEntidade AND o.IDStatus = 1
    ORDER BY o.DataRegisto, o.IDNLiquidacao;
END //

-- Inscrições por validar (pendentes de pagamento ou pagas) de uma entidade; a primeira coluna é a
-- entidade. Filtros: ''/NULL/-1 não filtram.
DROP PROCEDURE IF EXISTS GEC_SELECT_Inscricoes_Pendentes //
CREATE PROCEDURE GEC_SELECT_Inscricoes_Pendentes(IN p_IDEntidade INT, IN p_Localidade VARCHAR(200), IN p_Morada VARCHAR(200),
    IN p_DataExame DATETIME, IN p_IDDistrito INT, IN p_IDTipoExame INT, IN p_IDInscricao INT)
BEGIN
    SELECT i.IDEntidadeUtente AS IDEntidade, i.IDInscricao, i.RefInscricaoNum AS Referencia, e.NomeEntidade AS Nome,
           s.TipoExame, s.TipoProva, s.Distrito, s.LocalExame AS Localidade, s.MoradaExame AS Morada, s.DataExame,
           st.Texto AS Estado
    FROM Inscricoes i
    JOIN V_EntidadeInscricoesSessoes s ON s.IDInscricao = i.IDInscricao
    LEFT JOIN Entidades e ON e.IDEntidade = i.IDEntidadeUtente
    LEFT JOIN DropDowns st ON st.TipoDados = 70 AND st.ID = i.IDStatus
    WHERE i.IDStatus IN (1, 2)
      AND (IFNULL(p_IDEntidade, -1) <= 0 OR i.IDEntidadeUtente = p_IDEntidade)
      AND (IFNULL(p_Localidade, '') = '' OR s.LocalExame LIKE CONCAT('%', p_Localidade, '%'))
      AND (IFNULL(p_Morada, '') = '' OR s.MoradaExame LIKE CONCAT('%', p_Morada, '%'))
      AND (p_DataExame IS NULL OR DATE(s.DataHoraExame) = DATE(p_DataExame))
      AND (IFNULL(p_IDDistrito, -1) <= 0 OR s.IDDistrito = p_IDDistrito)
      AND (IFNULL(p_IDTipoExame, -1) <= 0 OR s.IDTipoExame = p_IDTipoExame)
      AND (IFNULL(p_IDInscricao, -1) <= 0 OR i.IDInscricao = p_IDInscricao)
    ORDER BY i.IDInscricao;
END //

-- Pedidos de workflow ("Inscrição Exame") das inscrições por validar de uma entidade, o mais recente primeiro.
DROP PROCEDURE IF EXISTS EX_ObterIDPedidoWF //
CREATE PROCEDURE EX_ObterIDPedidoWF(IN p_IDEntidade BIGINT)
BEGIN
    SELECT p.IDPedido, i.IDInscricao, p.IDPassoActual
    FROM WFPedido p
    JOIN WFTipoEntidade t ON t.IDTipoEntidade = p.IDTipoEntidade AND t.Descricao = 'Inscrição Exame'
    JOIN Inscricoes i ON i.IDInscricao = p.IDEntidade
    WHERE i.IDEntidadeUtente = p_IDEntidade AND i.IDStatus IN (1, 2)
    ORDER BY p.IDPedido DESC;
END //

-- Cancela a inscrição de um pedido de workflow: inscrição, sessões e ordem de pagamento por pagar; o
-- pedido passa ao passo "Cancelad..." do seu processo, quando existe.
DROP PROCEDURE IF EXISTS EX_AlteraEstadoParaCancelado //
CREATE PROCEDURE EX_AlteraEstadoParaCancelado(IN p_IDPedido INT, IN p_IDAccount INT)
BEGIN
    DECLARE v_Insc BIGINT;
    DECLARE v_De, v_Para INT;
    SELECT p.IDEntidade, p.IDPassoActual,
           (SELECT IDPasso FROM WFPasso WHERE IDProcesso = p.IDProcesso AND Descricao LIKE 'Cancelad%' ORDER BY IDPasso LIMIT 1)
      INTO v_Insc, v_De, v_Para
    FROM WFPedido p JOIN WFTipoEntidade t ON t.IDTipoEntidade = p.IDTipoEntidade AND t.Descricao = 'Inscrição Exame'
    WHERE p.IDPedido = p_IDPedido;
    IF v_Insc IS NULL OR NOT EXISTS (SELECT 1 FROM Inscricoes WHERE IDInscricao = v_Insc AND IDStatus IN (1, 2)) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Não existe inscrição por validar para este pedido.';
    END IF;
    IF v_Para IS NOT NULL AND v_Para <> v_De THEN
        UPDATE WFPedido SET IDPassoActual = v_Para, DataPasso = NOW() WHERE IDPedido = p_IDPedido;
        INSERT INTO WFPedidoHistorico (IDPedido, IDPassoDe, IDPassoPara, IDAccount) VALUES (p_IDPedido, v_De, v_Para, p_IDAccount);
    END IF;
    CALL GEC_UPDATE_AnulaInscricao(v_Insc, p_IDAccount);
END //

-- Verifica se a entidade pode inscrever-se em exame; recusa com erro (a mensagem é mostrada).
DROP PROCEDURE IF EXISTS sph_SELECT_ValidaEntidadeParaInscricao //
CREATE PROCEDURE sph_SELECT_ValidaEntidadeParaInscricao(IN p_IdEntidade BIGINT)
BEGIN
    DECLARE v_Msg VARCHAR(200) DEFAULT INS_MotivoEntidadeNaoInscreve(p_IdEntidade);
    IF v_Msg IS NOT NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = v_Msg;
    END IF;
END //

DROP PROCEDURE IF EXISTS EX_ValidaEntidadeParaInscricao //
CREATE PROCEDURE EX_ValidaEntidadeParaInscricao(IN p_IDEntidade INT)
BEGIN
    SELECT INS_MotivoEntidadeNaoInscreve(p_IDEntidade) IS NULL AS Valida;
END //

-- Estado das infracções para a inscrição: 1 regular; 2 regular com processos de infracção em curso
-- (pede confirmação); 3 carta cassada ou processo com inibição em curso (bloqueia); 4 carta cassada,
-- inibição terminada (pode caçar).
DROP PROCEDURE IF EXISTS sph_SELECT_VerificaProcessosInfracaoEmCurso //
CREATE PROCEDURE sph_SELECT_VerificaProcessosInfracaoEmCurso(IN p_IdEntidade BIGINT, OUT p_RETURN_VALUE INT)
BEGIN
    DECLARE v_Status INT;
    DECLARE v_Inibicao DATE;
    SELECT IDStatus, DataInibicao INTO v_Status, v_Inibicao FROM CartasCacador
    WHERE IDEntidade = p_IdEntidade ORDER BY IDCartaCacador DESC LIMIT 1;
    IF EXISTS (SELECT 1 FROM INF_Processos WHERE IDEntidadeInfractora = p_IdEntidade AND Inibido = 1 AND DataInibicao >= CURDATE()) THEN
        SET p_RETURN_VALUE = 3;
    ELSEIF v_Status = 4 THEN
        SET p_RETURN_VALUE = IF(v_Inibicao IS NULL OR v_Inibicao >= CURDATE(), 3, 4);
    ELSEIF INS_ProcessosInfracaoEmCurso(p_IdEntidade) > 0 THEN
        SET p_RETURN_VALUE = 2;
    ELSE
        SET p_RETURN_VALUE = 1;
    END IF;
END //

-- Inscrição (cabeçalho), pelo id.
DROP PROCEDURE IF EXISTS GEC_SELECT_DevolveInscricao //
CREATE PROCEDURE GEC_SELECT_DevolveInscricao(IN p_IDInscricao BIGINT)
BEGIN
    SELECT i.*, e.NomeEntidade, e.NContribuinte, v.Epoca, v.Estado, v.EntidadeRecepcao, o.ValorTotal, o.IDStatus AS IDStatusPagamento
    FROM Inscricoes i JOIN V_EntidadeInscricoes v ON v.IDInscricao = i.IDInscricao
    LEFT JOIN Entidades e ON e.IDEntidade = i.IDEntidadeUtente
    LEFT JOIN OrdensLiquidacao o ON o.IDNLiquidacao = i.IDNLiquidacao
    WHERE i.IDInscricao = p_IDInscricao;
END //

-- Inscrições de uma entidade, a mais recente primeiro.
DROP PROCEDURE IF EXISTS GEC_SELECT_DevolveInscricaoByIDEntidade //
CREATE PROCEDURE GEC_SELECT_DevolveInscricaoByIDEntidade(IN p_IDEntidade BIGINT)
BEGIN
    SELECT v.*, o.ValorTotal, o.IDStatus AS IDStatusPagamento
    FROM V_EntidadeInscricoes v LEFT JOIN OrdensLiquidacao o ON o.IDNLiquidacao = v.IDNLiquidacao
    WHERE v.IDEntidade = p_IDEntidade ORDER BY v.IDInscricao DESC;
END //

-- Sessões de uma inscrição.
DROP PROCEDURE IF EXISTS USPSelectInscricoesItems //
CREATE PROCEDURE USPSelectInscricoesItems(IN p_IDInscricao BIGINT)
BEGIN
    SELECT * FROM V_EntidadeInscricoesSessoes WHERE IDInscricao = p_IDInscricao ORDER BY DataHoraExame;
END //

-- Histórico de inscrições (sessões) de uma entidade.
DROP PROCEDURE IF EXISTS GEC_GetHistoricoInscricoes //
CREATE PROCEDURE GEC_GetHistoricoInscricoes(IN p_IDEntidade BIGINT)
BEGIN
    SELECT s.*, i.RefInscricaoNum AS RefInscricao, i.DataInscricao
    FROM V_EntidadeInscricoesSessoes s JOIN Inscricoes i ON i.IDInscricao = s.IDInscricao
    WHERE s.IDEntidade = p_IDEntidade ORDER BY s.DataHoraExame DESC;
END //

-- Informação do exame (sessões) de uma inscrição.
DROP PROCEDURE IF EXISTS GEC_SELECT_InfoExame //
CREATE PROCEDURE GEC_SELECT_InfoExame(IN p_IdInscricao BIGINT)
BEGIN
    SELECT s.IDInscricao, s.IDPlanoExame, s.TipoExame, s.TipoProva, s.Ano, s.Epoca, s.Chamada, s.Distrito, s.LocalExame,
           s.MoradaExame, s.DataHoraExame, s.DataExame, s.Estado
    FROM V_EntidadeInscricoesSessoes s WHERE s.IDInscricao = p_IdInscricao;
END //

-- Números de convocatória das sessões de uma inscrição: a ordem de inscrição na sessão (atribuído uma vez).
DROP PROCEDURE IF EXISTS USPDevolveNumeroConvocatoria //
CREATE PROCEDURE USPDevolveNumeroConvocatoria(IN p_IDInscricao BIGINT)
BEGIN
    UPDATE InscricoesItems ii
    JOIN (SELECT x.IDInscricaoExames,
                 (SELECT IFNULL(MAX(y.NumeroConvocatoria), 0) FROM InscricoesItems y WHERE y.IDPlanoExame = x.IDPlanoExame) AS Ultimo
          FROM InscricoesItems x WHERE x.IDInscricao = p_IDInscricao AND x.NumeroConvocatoria IS NULL AND x.IDStatus <> 5) n
      ON n.IDInscricaoExames = ii.IDInscricaoExames
    SET ii.NumeroConvocatoria = n.Ultimo + 1;
    SELECT ii.IDInscricaoExames, ii.IDPlanoExame, ii.NumeroConvocatoria
    FROM InscricoesItems ii WHERE ii.IDInscricao = p_IDInscricao AND ii.IDStatus <> 5;
END //

-- Dados da convocatória de uma inscrição: candidato, sessão e número.
DROP PROCEDURE IF EXISTS GEC_SELECT_DadosConvocatoriaInscricao_New //
CREATE PROCEDURE GEC_SELECT_DadosConvocatoriaInscricao_New(IN p_IDInscricao BIGINT)
BEGIN
    SELECT i.IDInscricao, i.RefInscricaoNum AS RefInscricao, e.NomeEntidade, e.NDocDI, di.Descricao AS TipoDocumento,
           e.MoradaP, e.LocalidadeP, s.TipoExame, s.TipoProva, s.Epoca, s.Chamada, s.Distrito, s.LocalExame, s.MoradaExame,
           s.DataHoraExame, s.DataExame, ii.NumeroConvocatoria
    FROM Inscricoes i JOIN Entidades e ON e.IDEntidade = i.IDEntidadeUtente
    JOIN V_EntidadeInscricoesSessoes s ON s.IDInscricao = i.IDInscricao
    JOIN InscricoesItems ii ON ii.IDInscricaoExames = s.IDInscricaoExames
    LEFT JOIN DocumentosIdentificacao di ON di.IDDI = e.IDDI
    WHERE i.IDInscricao = p_IDInscricao AND ii.IDStatus <> 5;
END //

-- Comprovativo de inscrição: candidato, sessões, valores e referência de pagamento.
DROP PROCEDURE IF EXISTS USPRepComprovativoInscricao //
CREATE PROCEDURE USPRepComprovativoInscricao(IN p_IDInscricao BIGINT)
BEGIN
    SELECT i.IDInscricao, i.RefInscricaoNum AS RefInscricao, i.DataInscricao, e.NomeEntidade, e.NContribuinte, e.NDocDI,
           s.TipoExame, s.TipoProva, s.Epoca, s.Distrito, s.LocalExame, s.MoradaExame, s.DataExame, s.Valor,
           o.IDNLiquidacao, o.ValorSemImposto, o.ValorImposto, o.ValorTotal, o.EntidadeMB, o.ReferenciaMB,
           v.Estado AS EstadoInscricao
    FROM Inscricoes i JOIN Entidades e ON e.IDEntidade = i.IDEntidadeUtente
    JOIN V_EntidadeInscricoes v ON v.IDInscricao = i.IDInscricao
    JOIN V_EntidadeInscricoesSessoes s ON s.IDInscricao = i.IDInscricao
    LEFT JOIN OrdensLiquidacao o ON o.IDNLiquidacao = i.IDNLiquidacao
    WHERE i.IDInscricao = p_IDInscricao;
END //

-- Valor a pagar de uma inscrição (ordem de pagamento).
DROP PROCEDURE IF EXISTS EX_GetValorPagarExame //
CREATE PROCEDURE EX_GetValorPagarExame(IN p_idInscricao BIGINT)
BEGIN
    SELECT i.IDInscricao, o.IDNLiquidacao, o.ValorSemImposto, o.ValorImposto, o.ValorTotal AS ValorPagar, o.EntidadeMB,
           o.ReferenciaMB, o.IDStatus, o.PrestServDataVencimento AS DataLimite
    FROM Inscricoes i JOIN OrdensLiquidacao o ON o.IDNLiquidacao = i.IDNLiquidacao
    WHERE i.IDInscricao = p_idInscricao;
END //

-- Pagamento ao balcão: a ordem de pagamento fica paga e a inscrição passa a paga.
DROP PROCEDURE IF EXISTS EX_PagaInscricaoBalcao //
CREATE PROCEDURE EX_PagaInscricaoBalcao(IN p_idInscricao BIGINT, IN p_IDEntidadeReceptora INT, IN p_UtenteIDModoPagamento INT,
    IN p_UtenteNumeroDocPagamento VARCHAR(50), IN p_IDUser INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Inscricoes i JOIN OrdensLiquidacao o ON o.IDNLiquidacao = i.IDNLiquidacao
                   WHERE i.IDInscricao = p_idInscricao AND i.IDStatus = 1 AND o.IDStatus = 1) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A inscrição não tem pagamento pendente.';
    END IF;
    UPDATE OrdensLiquidacao o JOIN Inscricoes i ON i.IDNLiquidacao = o.IDNLiquidacao
    SET o.IDStatus = 2, o.UtenteDataPagamento = NOW(), o.UtenteIDModoPagamento = p_UtenteIDModoPagamento,
        o.UtenteNumeroDocPagamento = p_UtenteNumeroDocPagamento, o.PrestServDataRecebimento = NOW(),
        o.IDEntidadeReceptora = IFNULL(p_IDEntidadeReceptora, o.IDEntidadeReceptora)
    WHERE i.IDInscricao = p_idInscricao;
    UPDATE Inscricoes SET IDStatus = 2, IDMetodo = p_UtenteIDModoPagamento, NDocPagamento = p_UtenteNumeroDocPagamento,
           IDUserAlteracao = p_IDUser, DataAlteracao = NOW()
    WHERE IDInscricao = p_idInscricao;
END //

-- Pesquisa de inscrições (filtros NULL/'' ou <= 0 não filtram); p_StatusEI: estado da inscrição.
DROP PROCEDURE IF EXISTS EX_GEC_SELECT_PesquisaInscricoes //
CREATE PROCEDURE EX_GEC_SELECT_PesquisaInscricoes(IN p_RefInscricao VARCHAR(30), IN p_NContribuinte VARCHAR(20),
    IN p_NomeEntidade VARCHAR(200), IN p_IDDI INT, IN p_NDocDI VARCHAR(30), IN p_BICD VARCHAR(5), IN p_Ano INT, IN p_IDEpoca INT,
    IN p_IDDistrito INT, IN p_IDConcelho INT, IN p_StatusEI INT)
BEGIN
    SELECT i.IDInscricao, i.RefInscricaoNum AS RefInscricao, i.IDEntidadeUtente AS IDEntidade, e.NomeEntidade, e.NContribuinte,
           e.IDDI, e.NDocDI, i.Ano, v.Epoca, d.Texto AS Distrito, i.DataInscricao, i.IDStatus, v.Estado, o.ValorTotal
    FROM Inscricoes i JOIN Entidades e ON e.IDEntidade = i.IDEntidadeUtente
    JOIN V_EntidadeInscricoes v ON v.IDInscricao = i.IDInscricao
    LEFT JOIN DropDowns d ON d.TipoDados = 1 AND d.ID = i.IDDistrito
    LEFT JOIN DivisaoAdministrativa f ON f.IDDivisaoAdministrativa = e.IDDA
    LEFT JOIN OrdensLiquidacao o ON o.IDNLiquidacao = i.IDNLiquidacao
    WHERE (IFNULL(p_RefInscricao, '') = '' OR i.RefInscricaoNum LIKE CONCAT('%', p_RefInscricao, '%'))
      AND (IFNULL(p_NContribuinte, '') = '' OR e.NContribuinte = p_NContribuinte)
      AND (IFNULL(p_NomeEntidade, '') = '' OR e.NomeEntidade LIKE CONCAT('%', p_NomeEntidade, '%'))
      AND (IFNULL(p_IDDI, 0) <= 0 OR e.IDDI = p_IDDI)
      AND (IFNULL(p_NDocDI, '') = '' OR e.NDocDI = p_NDocDI)
      AND (IFNULL(p_BICD, '') = '' OR e.BICheckDigit = p_BICD)
      AND (IFNULL(p_Ano, 0) <= 0 OR i.Ano = p_Ano)
      AND (IFNULL(p_IDEpoca, 0) <= 0 OR i.IDEpoca = p_IDEpoca)
      AND (IFNULL(p_IDDistrito, 0) <= 0 OR i.IDDistrito = p_IDDistrito)
      AND (IFNULL(p_IDConcelho, 0) <= 0 OR f.IDParent = p_IDConcelho)
      AND (IFNULL(p_StatusEI, 0) <= 0 OR i.IDStatus = p_StatusEI)
    ORDER BY i.IDInscricao DESC;
END //

DROP PROCEDURE IF EXISTS GEC_SELECT_PesquisaInscricoes //
CREATE PROCEDURE GEC_SELECT_PesquisaInscricoes(IN p_RefInscricao VARCHAR(30), IN p_NContribuinte VARCHAR(20),
    IN p_NomeEntidade VARCHAR(200), IN p_IDDI INT, IN p_NDocDI VARCHAR(30), IN p_Ano INT, IN p_IDEpoca INT,
    IN p_IDDistrito INT, IN p_IDConcelho INT)
BEGIN
    CALL EX_GEC_SELECT_PesquisaInscricoes(p_RefInscricao, p_NContribuinte, p_NomeEntidade, p_IDDI, p_NDocDI, NULL, p_Ano, p_IDEpoca,
                                          p_IDDistrito, p_IDConcelho, NULL);
END //

-- Sessões de uma fase (plano nacional de exames), com os inscritos.
DROP PROCEDURE IF EXISTS DevolveSessoesPlanoFase //
CREATE PROCEDURE DevolveSessoesPlanoFase(IN p_IDPlanoNacionalExames INT)
BEGIN
    SELECT pe.IDPlanoExame, pe.IDDistrito, d.Texto AS Distrito, pe.LocalExame, pe.MoradaExame, pe.DataHoraExame,
           te.Descricao AS TipoExame, tp.Descricao AS TipoProva, pe.Vagas, pe.Status,
           (SELECT COUNT(*) FROM InscricoesItems ii JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao
            WHERE ii.IDPlanoExame = pe.IDPlanoExame AND i.IDStatus IN (1, 2, 3) AND ii.IDStatus <> 5) AS Inscritos
    FROM PlanoExame pe
    LEFT JOIN DropDowns d ON d.TipoDados = 1 AND d.ID = pe.IDDistrito
    LEFT JOIN TiposExame te ON te.IDTipoExame = pe.IDTipoExame
    LEFT JOIN TiposProva tp ON tp.IDTipoProva = pe.IDTipoProva
    WHERE pe.IDPlanoNacionalExames = p_IDPlanoNacionalExames
    ORDER BY pe.DataHoraExame;
END //

-- Sessões já planeadas para um ano, época, tipo de exame, prova e chamada.
DROP PROCEDURE IF EXISTS GEC_VerificaExisteSessaoExame //
CREATE PROCEDURE GEC_VerificaExisteSessaoExame(IN p_Ano INT, IN p_IDEpoca INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT, IN p_IDChamada INT)
BEGIN
    SELECT IDPlanoExame, IDDistrito, LocalExame, MoradaExame, DataHoraExame, Status FROM PlanoExame
    WHERE Ano = p_Ano AND IDEpoca = p_IDEpoca AND IDTipoExame = p_IDTipoExame AND IDTipoProva = p_IDTipoProva
      AND IDChamada = p_IDChamada AND Status <> 0;
END //

-- Uma sessão de exame planeada passa a realizada.
DROP PROCEDURE IF EXISTS EX_AlteraEstadoExamePlaneado //
CREATE PROCEDURE EX_AlteraEstadoExamePlaneado(IN p_IDPlanoExame INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame AND Status = 1) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A sessão de exame não está planeada.';
    END IF;
    UPDATE PlanoExame SET Status = 2 WHERE IDPlanoExame = p_IDPlanoExame;
END //

-- Sessões de exame em curso: planeadas, com inscrições abertas ou exame por realizar.
DROP PROCEDURE IF EXISTS EX_GetPlanoExameCurso //
CREATE PROCEDURE EX_GetPlanoExameCurso()
BEGIN
    SELECT pe.IDPlanoExame AS ID, CONCAT(d.Texto, ' - ', pe.LocalExame, ' - ', DATE_FORMAT(pe.DataHoraExame, '%d-%m-%Y %H:%i')) AS Texto,
           pe.IDDistrito, pe.DataHoraExame, pe.IDTipoExame, pe.IDTipoProva
    FROM PlanoExame pe LEFT JOIN DropDowns d ON d.TipoDados = 1 AND d.ID = pe.IDDistrito
    WHERE pe.Status = 1 AND pe.DataHoraExame >= CURDATE()
    ORDER BY pe.DataHoraExame;
END //

-- Sessões em que a entidade se pode inscrever (tipo de exame e prova; p_TipoExameString: lista "1,2"
-- de tipos de exame, em vez do tipo).
DROP PROCEDURE IF EXISTS EX_GET_DropDownsInscricao //
CREATE PROCEDURE EX_GET_DropDownsInscricao(IN p_IDEntidade INT, IN p_TipoExame INT, IN p_TipoProva INT, IN p_TipoExameString VARCHAR(200))
BEGIN
    SELECT pe.IDPlanoExame AS ID, CONCAT(d.Texto, ' - ', pe.LocalExame, ' - ', DATE_FORMAT(pe.DataHoraExame, '%d-%m-%Y %H:%i')) AS Texto
    FROM PlanoExame pe LEFT JOIN DropDowns d ON d.TipoDados = 1 AND d.ID = pe.IDDistrito
    WHERE pe.Status = 1 AND CURDATE() >= pe.DataInscricaoInicio AND CURDATE() < pe.DataInscricaoFim
      AND (IFNULL(p_TipoExame, 0) <= 0 OR pe.IDTipoExame = p_TipoExame)
      AND (IFNULL(p_TipoExameString, '') = '' OR FIND_IN_SET(pe.IDTipoExame, REPLACE(p_TipoExameString, ' ', '')) > 0)
      AND (IFNULL(p_TipoProva, 0) <= 0 OR pe.IDTipoProva = p_TipoProva)
      AND INS_VagasLivres(pe.IDPlanoExame) > 0
      AND NOT EXISTS (SELECT 1 FROM InscricoesItems ii JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao
                      WHERE ii.IDPlanoExame = pe.IDPlanoExame AND i.IDEntidadeUtente = p_IDEntidade AND i.IDStatus IN (1, 2, 3) AND ii.IDStatus <> 5)
    ORDER BY pe.DataHoraExame;
END //

-- Tipos de prova com sessões de um tipo de exame (id ou descrição).
DROP PROCEDURE IF EXISTS EX_GET_TipoProvaPorTipoExame //
CREATE PROCEDURE EX_GET_TipoProvaPorTipoExame(IN p_TipoExame VARCHAR(200))
BEGIN
    SELECT DISTINCT tp.IDTipoProva AS ID, tp.Descricao AS Texto
    FROM PlanoExame pe JOIN TiposExame te ON te.IDTipoExame = pe.IDTipoExame
    JOIN TiposProva tp ON tp.IDTipoProva = pe.IDTipoProva
    WHERE te.IDTipoExame = IF(p_TipoExame REGEXP '^[0-9]+$', p_TipoExame, NULL) OR te.Descricao = p_TipoExame
    ORDER BY tp.IDTipoProva;
END //

-- A sessão aceita inscrições (planeada, dentro do prazo, com vagas).
DROP PROCEDURE IF EXISTS EX_ValidaProvaParaInscricao //
CREATE PROCEDURE EX_ValidaProvaParaInscricao(IN p_IDPlanoExame INT)
BEGIN
    SELECT EXISTS (SELECT 1 FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame AND Status = 1
                   AND CURDATE() >= DataInscricaoInicio AND CURDATE() < DataInscricaoFim) AND IFNULL(INS_VagasLivres(p_IDPlanoExame), 0) > 0 AS Valida;
END //

-- Há uma fase de inscrições aberta (alguma sessão planeada dentro do prazo de inscrição).
DROP PROCEDURE IF EXISTS GEC_VerificaSeFaseInscricaoActiva //
CREATE PROCEDURE GEC_VerificaSeFaseInscricaoActiva()
BEGIN
    SELECT EXISTS (SELECT 1 FROM PlanoExame WHERE Status = 1 AND CURDATE() >= DataInscricaoInicio AND CURDATE() < DataInscricaoFim) AS Activa;
END //

-- Ano e época da fase de inscrições aberta (NULL quando não há).
DROP PROCEDURE IF EXISTS USPDevolveInscricoesActiva //
CREATE PROCEDURE USPDevolveInscricoesActiva(OUT p_Ano INT, OUT p_IDEpoca INT)
BEGIN
    SET p_Ano = NULL, p_IDEpoca = NULL;
    SELECT Ano, IDEpoca INTO p_Ano, p_IDEpoca FROM PlanoExame
    WHERE Status = 1 AND CURDATE() >= DataInscricaoInicio AND CURDATE() < DataInscricaoFim
    ORDER BY DataInscricaoFim LIMIT 1;
END //

-- Valor de um parâmetro da aplicação.
DROP PROCEDURE IF EXISTS GetParameterValue //
CREATE PROCEDURE GetParameterValue(IN p_CodParameter VARCHAR(50), OUT p_ParameterValue VARCHAR(255))
BEGIN
    SET p_ParameterValue = (SELECT ParameterValue FROM AdminParameter WHERE CodParameter = p_CodParameter ORDER BY IDParameter LIMIT 1);
END //

-- Entidades receptoras (entidades colectivas/internas) pelo nome ou NIF.
DROP PROCEDURE IF EXISTS PesquisarEntidadeReceptora //
CREATE PROCEDURE PesquisarEntidadeReceptora(IN p_Pesquisa VARCHAR(200))
BEGIN
    SELECT e.IDEntidade, e.NomeEntidade, e.NContribuinte
    FROM Entidades e
    WHERE e.Eliminado = 0
      AND NOT EXISTS (SELECT 1 FROM EntidadesTipoRelacao r JOIN TiposEntidade t ON t.IDTiposEntidade = r.IDTiposEntidade
                      WHERE r.IDEntidade = e.IDEntidade AND t.Singular = 1)
      AND (IFNULL(p_Pesquisa, '') = '' OR e.NomeEntidade LIKE CONCAT('%', p_Pesquisa, '%') OR e.NContribuinte = p_Pesquisa)
    ORDER BY e.NomeEntidade;
END //

-- Actualiza a morada de contacto e os contactos de uma entidade (valores NULL mantêm os actuais).
DROP PROCEDURE IF EXISTS GEC_UPDATE_MoradaContacto //
CREATE PROCEDURE GEC_UPDATE_MoradaContacto(IN p_IDEntidade BIGINT, IN p_Morada VARCHAR(200), IN p_Localidade VARCHAR(100),
    IN p_IDCodigoPostal INT, IN p_IDPaisMorada INT, IN p_CPEstrangeiro VARCHAR(20), IN p_CPEstgDesc VARCHAR(100),
    IN p_Telefone1 VARCHAR(30), IN p_Telefone2 VARCHAR(30), IN p_Email VARCHAR(200), IN p_UserName BIGINT, IN p_IDDA2 BIGINT)
BEGIN
    UPDATE Entidades SET MoradaA = IFNULL(p_Morada, MoradaA), LocalidadeA = IFNULL(p_Localidade, LocalidadeA),
           IDCodigoPostalA = IFNULL(p_IDCodigoPostal, IDCodigoPostalA), IDPaisMoradaA = IFNULL(p_IDPaisMorada, IDPaisMoradaA),
           CPEstrangeiroA = IFNULL(p_CPEstrangeiro, CPEstrangeiroA), CPEstgADesc = IFNULL(p_CPEstgDesc, CPEstgADesc),
           Telefone1 = IFNULL(p_Telefone1, Telefone1), Telefone2 = IFNULL(p_Telefone2, Telefone2), Email = IFNULL(p_Email, Email),
           IDDA2 = IFNULL(p_IDDA2, IDDA2), IDUserAlteracao = p_UserName, DataAlteracao = NOW()
    WHERE IDEntidade = p_IDEntidade;
END //

-- Guarda um documento de uma inscrição (p_id: tipo do documento na tabela p_table).
DROP PROCEDURE IF EXISTS UploadFileInscricao //
CREATE PROCEDURE UploadFileInscricao(IN p_FileName VARCHAR(255), IN p_myData LONGBLOB, IN p_id INT, IN p_table VARCHAR(50),
    IN p_resIDExameInscricao BIGINT, IN p_IDEntidade BIGINT, IN p_DataEmissao DATETIME, IN p_FileType VARCHAR(20))
BEGIN
    IF p_myData IS NULL OR LENGTH(p_myData) = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O ficheiro está vazio.';
    END IF;
    INSERT INTO InscricoesDocumentos (IDInscricao, IDEntidade, TabelaTipoDoc, IDTipoDocumento, FileName, FileType, Ficheiro, DataEmissao)
    VALUES (NULLIF(p_resIDExameInscricao, 0), p_IDEntidade, p_table, p_id, p_FileName, p_FileType, p_myData, p_DataEmissao);
END //

-- Guarda um documento de um requerimento (nova versão quando o tipo já existe).
DROP PROCEDURE IF EXISTS UploadFileReqDocs //
CREATE PROCEDURE UploadFileReqDocs(IN p_myData LONGBLOB, IN p_id INT, IN p_table VARCHAR(50), IN p_resIDReq INT, IN p_IDEntidade INT,
    IN p_DataEmissao DATETIME)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Requerimentos WHERE IDRequerimento = p_resIDReq AND IDEntidade = p_IDEntidade) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O requerimento não existe para esta entidade.';
    END IF;
    INSERT INTO RequerimentoDocumentos (IDRequerimento, IDTipoDocumento, Ficheiro, NBytes, DataEmissao, Versao, DataRegisto)
    SELECT p_resIDReq, p_id, p_myData, IFNULL(LENGTH(p_myData), 0), p_DataEmissao, IFNULL(MAX(Versao), 0) + 1, NOW()
    FROM RequerimentoDocumentos WHERE IDRequerimento = p_resIDReq AND IDTipoDocumento = p_id;
END //

-- Imagem da pauta de uma sessão de exame.
DROP PROCEDURE IF EXISTS UploadImagePauta //
CREATE PROCEDURE UploadImagePauta(IN p_myData LONGBLOB, IN p_IDPlanoExame BIGINT, IN p_IDUser BIGINT, IN p_FileType VARCHAR(20))
BEGIN
    UPDATE PlanoExame SET Pauta = p_myData, PautaFileType = p_FileType, IDUser = p_IDUser WHERE IDPlanoExame = p_IDPlanoExame;
END //

-- Substitui o ficheiro de um documento de inscrição (volta a ficar por apreciar).
DROP PROCEDURE IF EXISTS sph_UPDATE_DocumentoInscricao //
CREATE PROCEDURE sph_UPDATE_DocumentoInscricao(IN p_IdDocumento BIGINT, IN p_File LONGBLOB, IN p_FileExtension VARCHAR(20), IN p_IDUser BIGINT)
BEGIN
    UPDATE InscricoesDocumentos SET Ficheiro = p_File, FileType = p_FileExtension, Validado = NULL, Observacoes = NULL,
           IDUser = p_IDUser, DataRegisto = NOW(), IDUserValidacao = NULL, DataValidacao = NULL
    WHERE IDDocumento = p_IdDocumento;
END //

-- Ficheiro de um documento.
DROP PROCEDURE IF EXISTS GEC_SELECT_DocumentosFile //
CREATE PROCEDURE GEC_SELECT_DocumentosFile(IN p_IDDocumento BIGINT)
BEGIN
    SELECT Ficheiro FROM InscricoesDocumentos WHERE IDDocumento = p_IDDocumento;
END //

-- Um documento (dados e ficheiro).
DROP PROCEDURE IF EXISTS EX_GetDocuments //
CREATE PROCEDURE EX_GetDocuments(IN p_idDocumento BIGINT)
BEGIN
    SELECT IDDocumento, IDInscricao, IDEntidade, TabelaTipoDoc, IDTipoDocumento, FileName, FileType, Ficheiro, DataEmissao,
           Validado, Observacoes
    FROM InscricoesDocumentos WHERE IDDocumento = p_idDocumento;
END //

-- Documento mais recente de um tipo de uma entidade (na inscrição dada, quando > 0).
DROP PROCEDURE IF EXISTS EX_GetIDDocumentEntidade //
CREATE PROCEDURE EX_GetIDDocumentEntidade(IN p_idTipoDocumento INT, IN p_strTabelaTipoDoc VARCHAR(50), IN p_idEntidade INT, IN p_idInscricao INT)
BEGIN
    SELECT IDDocumento, IDInscricao, FileName, DataEmissao, Validado FROM InscricoesDocumentos
    WHERE IDTipoDocumento = p_idTipoDocumento AND TabelaTipoDoc = p_strTabelaTipoDoc AND IDEntidade = p_idEntidade
      AND (IFNULL(p_idInscricao, 0) <= 0 OR IDInscricao = p_idInscricao)
    ORDER BY IDDocumento DESC LIMIT 1;
END //

-- Nome do tipo de um documento de inscrição.
DROP FUNCTION IF EXISTS INS_TipoDocumento //
CREATE FUNCTION INS_TipoDocumento(p_Tabela VARCHAR(50), p_IDTipo INT) RETURNS VARCHAR(200)
READS SQL DATA
BEGIN
    RETURN (SELECT Texto FROM DropDowns WHERE TipoDados = IF(p_Tabela = 'DocumentosIdentificacao', 69, 32) AND ID = p_IDTipo);
END //

-- Documentos de uma inscrição com a apreciação (validado e observações).
DROP PROCEDURE IF EXISTS EX_ObterDocumentosAApreciarERespostas //
CREATE PROCEDURE EX_ObterDocumentosAApreciarERespostas(IN p_IDInscricao BIGINT)
BEGIN
    SELECT IDDocumento, INS_TipoDocumento(TabelaTipoDoc, IDTipoDocumento) AS TipoDocumento, FileName, DataEmissao, Validado, Observacoes
    FROM InscricoesDocumentos WHERE IDInscricao = p_IDInscricao ORDER BY IDDocumento;
END //

-- Documentos por apreciar de uma entidade (de uma inscrição, quando > 0).
DROP PROCEDURE IF EXISTS GEC_SELECT_DocumentosParaValidar //
CREATE PROCEDURE GEC_SELECT_DocumentosParaValidar(IN p_IDEntidade BIGINT, IN p_IdInscricao BIGINT)
BEGIN
    SELECT d.IDDocumento, d.IDInscricao, INS_TipoDocumento(d.TabelaTipoDoc, d.IDTipoDocumento) AS TipoDocumento, d.FileName,
           d.FileType, d.DataEmissao, d.Validado
    FROM InscricoesDocumentos d JOIN Inscricoes i ON i.IDInscricao = d.IDInscricao
    WHERE d.IDEntidade = p_IDEntidade AND d.Validado IS NULL AND i.IDStatus <> 4
      AND (IFNULL(p_IdInscricao, 0) <= 0 OR d.IDInscricao = p_IdInscricao)
    ORDER BY d.IDDocumento;
END //

DROP PROCEDURE IF EXISTS EX_VerificaExistenciaDocsParaValidacao //
CREATE PROCEDURE EX_VerificaExistenciaDocsParaValidacao(IN p_IDEntidade BIGINT)
BEGIN
    SELECT EXISTS (SELECT 1 FROM InscricoesDocumentos d JOIN Inscricoes i ON i.IDInscricao = d.IDInscricao
                   WHERE d.IDEntidade = p_IDEntidade AND d.Validado IS NULL AND i.IDStatus <> 4) AS Existem;
END //

-- Documentos de uma inscrição (T0) e se já foram todos apreciados / aceites (T1).
DROP PROCEDURE IF EXISTS sph_SELECT_VerificaSeDocsJaValidados //
CREATE PROCEDURE sph_SELECT_VerificaSeDocsJaValidados(IN p_IDEntidade BIGINT, IN p_IdInscricao BIGINT)
BEGIN
    SELECT IDDocumento, INS_TipoDocumento(TabelaTipoDoc, IDTipoDocumento) AS TipoDocumento, FileName, Validado, Observacoes
    FROM InscricoesDocumentos WHERE IDEntidade = p_IDEntidade AND IDInscricao = p_IdInscricao ORDER BY IDDocumento;
    SELECT COUNT(*) > 0 AND SUM(Validado IS NULL) = 0 AS Apreciados, COUNT(*) > 0 AND SUM(IFNULL(Validado, 0) = 0) = 0 AS Validados
    FROM InscricoesDocumentos WHERE IDEntidade = p_IDEntidade AND IDInscricao = p_IdInscricao;
END //

-- Observações-tipo da validação documental.
DROP PROCEDURE IF EXISTS EX_GetObservValidDocumento //
CREATE PROCEDURE EX_GetObservValidDocumento()
BEGIN
    SELECT IDObservacao AS ID, Observacao AS Texto FROM ObservacoesValidacaoDocumento ORDER BY IDObservacao;
END //

-- Data de validade do documento de identificação de uma entidade: não caducado.
DROP PROCEDURE IF EXISTS EX_ValidaDataDocumentoIdent //
CREATE PROCEDURE EX_ValidaDataDocumentoIdent(IN p_DataDocIdent DATETIME, IN p_IDEntidade INT)
BEGIN
    SELECT DATE(p_DataDocIdent) >= CURDATE() AND EXISTS (SELECT 1 FROM Entidades WHERE IDEntidade = p_IDEntidade) AS Valida;
END //

-- Apreciação documental: cada documento do XML (<...><IDDocumento/><Validado/><Observacoes/></...>)
-- fica aceite/recusado (sem Validado: p_StatusInscricao); as inscrições desses documentos ficam com
-- DocsValidados = p_StatusInscricao e, aceites e pagas, validadas.
DROP PROCEDURE IF EXISTS GEC_UPDATE_StatusDocumentos_StatusInscricao //
CREATE PROCEDURE GEC_UPDATE_StatusDocumentos_StatusInscricao(IN p_StatusInscricao TINYINT, IN p_XmlDocumentos LONGTEXT,
    IN p_Descricao VARCHAR(1000), IN p_IDUser BIGINT)
BEGIN
    DECLARE v_n, v_i INT;
    DECLARE v_Val VARCHAR(10);
    DECLARE v_Doc VARCHAR(100);
    SET v_n = ExtractValue(p_XmlDocumentos, 'count(//IDDocumento)');
    DROP TEMPORARY TABLE IF EXISTS tmp_ins_docs;
    CREATE TEMPORARY TABLE tmp_ins_docs (IDInscricao BIGINT PRIMARY KEY);
    SET v_i = 1;
    WHILE v_i <= v_n DO
        SET v_Doc = INS_XmlItem(p_XmlDocumentos, '//IDDocumento', v_i);
        SET v_Val = LOWER(ExtractValue(p_XmlDocumentos, CONCAT('//*[IDDocumento=', v_Doc, ']/Validado')));
        UPDATE InscricoesDocumentos
        SET Validado = IF(v_Val = '', p_StatusInscricao, v_Val IN ('1', 'true')),
            Observacoes = NULLIF(ExtractValue(p_XmlDocumentos, CONCAT('//*[IDDocumento=', v_Doc, ']/Observacoes')), ''),
            IDUserValidacao = p_IDUser, DataValidacao = NOW()
        WHERE IDDocumento = v_Doc;
        INSERT IGNORE INTO tmp_ins_docs SELECT IDInscricao FROM InscricoesDocumentos
        WHERE IDDocumento = v_Doc AND IDInscricao IS NOT NULL;
        SET v_i = v_i + 1;
    END WHILE;
    UPDATE Inscricoes i JOIN tmp_ins_docs t ON t.IDInscricao = i.IDInscricao
    SET i.DocsValidados = p_StatusInscricao, i.Observacoes = IFNULL(p_Descricao, i.Observacoes),
        i.IDStatus = IF(p_StatusInscricao = 1 AND i.IDStatus = 2, 3, i.IDStatus), i.IDUserAlteracao = p_IDUser, i.DataAlteracao = NOW();
    DROP TEMPORARY TABLE tmp_ins_docs;
END //

-- Validação da inscrição pelos serviços: as inscrições pagas da entidade nas sessões do XML (IDPlanoExame)
-- passam a validadas com a recepção indicada. Devolve se validou alguma.
DROP PROCEDURE IF EXISTS EX_ValidaInscricao //
CREATE PROCEDURE EX_ValidaInscricao(IN p_IDEntidade INT, IN p_DataRecepcao DATETIME, IN p_IDEntidadeRecepcao INT,
    IN p_DataRegisto DATETIME, IN p_SabeLer TINYINT, IN p_XmlIDPlano LONGTEXT)
BEGIN
    DECLARE v_n, v_i, v_Total INT DEFAULT 0;
    SET v_n = ExtractValue(p_XmlIDPlano, 'count(//IDPlanoExame)');
    SET v_i = 1;
    WHILE v_i <= v_n DO
        UPDATE Inscricoes i JOIN InscricoesItems ii ON ii.IDInscricao = i.IDInscricao
        SET i.IDStatus = 3, i.DataRecepcao = IFNULL(p_DataRecepcao, i.DataRecepcao),
            i.IDEntidadeRecepcao = IFNULL(p_IDEntidadeRecepcao, i.IDEntidadeRecepcao), i.DataRecolhaDados = IFNULL(p_DataRegisto, i.DataRecolhaDados),
            i.SabeLer = IFNULL(p_SabeLer, i.SabeLer), i.DataAlteracao = NOW()
        WHERE i.IDEntidadeUtente = p_IDEntidade AND i.IDStatus = 2 AND ii.IDStatus <> 5
          AND ii.IDPlanoExame = INS_XmlItem(p_XmlIDPlano, '//IDPlanoExame', v_i);
        SET v_Total = v_Total + ROW_COUNT();
        SET v_i = v_i + 1;
    END WHILE;
    SELECT v_Total > 0 AS Validada;
END //

DROP PROCEDURE IF EXISTS ValidaInscricao //
CREATE PROCEDURE ValidaInscricao(IN p_IDEntidade INT, IN p_DataRecepcao DATETIME, IN p_IDEntidadeRecepcao INT,
    IN p_DataRegisto DATETIME, IN p_SabeLer TINYINT, IN p_XmlIDPlano LONGTEXT)
BEGIN
    CALL EX_ValidaInscricao(p_IDEntidade, p_DataRecepcao, p_IDEntidadeRecepcao, p_DataRegisto, p_SabeLer, p_XmlIDPlano);
END //

DELIMITER ;

-- Dados do workflow de que as inscrições dependem (as tabelas WF* estão na parte do workflow de
-- 01_tables.sql, que carrega depois da das inscrições): o passo final "Cancelada" do processo 1 "Inscrição Exame" e o pedido da inscrição pendente
-- semeada (1, entidade 102).
INSERT IGNORE INTO WFPasso (IDProcesso, Descricao, Inicial, Final, Activo)
SELECT IDProcesso, 'Cancelada', 0, 1, 1 FROM WFTipoEntidade WHERE Descricao = 'Inscrição Exame';
INSERT INTO WFPedido (IDTipoEntidade, IDEntidade, IDProcesso, IDPassoActual, IDAccountCriacao)
SELECT t.IDTipoEntidade, i.IDInscricao, t.IDProcesso, p.IDPasso, i.IDUser
FROM Inscricoes i JOIN WFTipoEntidade t ON t.Descricao = 'Inscrição Exame'
JOIN WFPasso p ON p.IDProcesso = t.IDProcesso AND p.Inicial = 1
WHERE i.IDInscricao = 1 AND i.IDStatus = 1
  AND NOT EXISTS (SELECT 1 FROM WFPedido x WHERE x.IDTipoEntidade = t.IDTipoEntidade AND x.IDEntidade = i.IDInscricao);
UPDATE WFPedido p JOIN WFTipoEntidade t ON t.IDTipoEntidade = p.IDTipoEntidade AND t.Descricao = 'Inscrição Exame'
SET p.NumTicket = CONCAT(YEAR(p.DataCriacao), '/', LPAD(p.IDPedido, 6, '0')) WHERE p.IDEntidade = 1 AND p.NumTicket IS NULL;
