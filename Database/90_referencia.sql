-- Procedimentos de tabelas de referência, listas, valores por omissão, relatórios e listagens.
USE inscricoes;
SET NAMES utf8mb4 COLLATE utf8mb4_unicode_ci;

-- Candidatos por sessão de exame (uma linha por inscrição numa sessão), com a residência (freguesia ->
-- concelho -> distrito), a sessão e o resultado: base dos relatórios e listagens abaixo.
CREATE OR REPLACE VIEW V_CandidatosSessoes AS
SELECT ii.IDInscricaoExames, ii.IDInscricao, i.RefInscricaoNum AS RefInscricao, i.IDEntidadeUtente AS IDEntidade, e.NomeEntidade,
       e.NContribuinte, e.IDDI, di.Descricao AS DocIdentificacao, e.NDocDI, e.DtNascimento, e.MoradaP AS Morada,
       e.LocalidadeP AS Localidade, CONCAT(cp.CPostal1, '-', cp.CPostal2) AS CodigoPostal, cp.Descricao AS DesignacaoPostal,
       c.IDDivisaoAdministrativa AS IDConcelhoResidencia, c.Descricao AS ConcelhoResidencia,
       d.IDDivisaoAdministrativa AS IDDistritoResidencia, d.Descricao AS DistritoResidencia,
       i.IDEntidadeRecepcao, i.DataInscricao, i.SabeLer, i.IDStatus AS IDStatusInscricao, i.IDUser AS IDUserInscricao,
       pe.IDPlanoExame, pe.Ano, pe.IDEpoca, ep.Texto AS Epoca, pe.IDChamada, ch.Texto AS Chamada, pe.IDTipoExame, te.Descricao AS TipoExame,
       pe.IDTipoProva, tp.Descricao AS TipoProva, pe.IDDistrito, dx.Descricao AS Distrito, pe.NumeroSessao, pe.LocalExame,
       pe.MoradaExame, pe.DataHoraExame, ii.IDStatus, st.Texto AS Estado, ii.NumeroConvocatoria, ii.RespostasCertas,
       ii.RespostasErradas, ii.Falta, ii.ResultadoTeorico, ii.ResultadoPratico, ii.ResultadoConfirmado, ii.ObservacoesResultado, ii.Valor
FROM InscricoesItems ii
JOIN Inscricoes i ON i.IDInscricao = ii.IDInscricao
JOIN PlanoExame pe ON pe.IDPlanoExame = ii.IDPlanoExame
LEFT JOIN Entidades e ON e.IDEntidade = i.IDEntidadeUtente
LEFT JOIN DocumentosIdentificacao di ON di.IDDI = e.IDDI
LEFT JOIN CodigosPostais cp ON cp.IDCodigoPostal = e.IDCodigoPostalP
LEFT JOIN DivisaoAdministrativa f ON f.IDDivisaoAdministrativa = e.IDDA
LEFT JOIN DivisaoAdministrativa c ON c.IDDivisaoAdministrativa = f.IDParent
LEFT JOIN DivisaoAdministrativa d ON d.IDDivisaoAdministrativa = c.IDParent
LEFT JOIN DivisaoAdministrativa dx ON dx.IDDivisaoAdministrativa = pe.IDDistrito
LEFT JOIN DropDowns ep ON ep.TipoDados = 13 AND ep.ID = pe.IDEpoca
LEFT JOIN DropDowns ch ON ch.TipoDados = 14 AND ch.ID = pe.IDChamada
LEFT JOIN DropDowns st ON st.TipoDados = 71 AND st.ID = ii.IDStatus
LEFT JOIN TiposExame te ON te.IDTipoExame = pe.IDTipoExame
LEFT JOIN TiposProva tp ON tp.IDTipoProva = pe.IDTipoProva;

DELIMITER //

-- ---------------------------------------------------------------------------------------------
-- Tabelas de referência (ReportorioFactory). @TipoAccao escolhe a operação: 1 consultar, 2 adicionar,
-- 3 actualizar, 4 eliminar; as alterações ficam em ReferenciaAlteracoes com o @UserID.
-- ---------------------------------------------------------------------------------------------

-- Adicionar (2), actualizar (3) ou eliminar (4) uma linha da lista TipoDados de DropDowns, registada em
-- ReferenciaAlteracoes com o nome da tabela; serve os REP_Gerir* das listas simples abaixo.
DROP PROCEDURE IF EXISTS REP_GerirDropDown //
CREATE PROCEDURE REP_GerirDropDown(IN p_TipoDados SMALLINT, IN p_Tabela VARCHAR(50), IN p_TipoAccao INT, IN p_ID INT,
                                   IN p_Descricao VARCHAR(200), IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    DECLARE v_ID INT DEFAULT p_ID;
    IF p_TipoAccao = 2 THEN
        SET v_ID = (SELECT IFNULL(MAX(ID), 0) + 1 FROM DropDowns WHERE TipoDados = p_TipoDados);
        INSERT INTO DropDowns (TipoDados, ID, Texto, Estado) VALUES (p_TipoDados, v_ID, p_Descricao, IFNULL(p_Estado, 1));
    ELSEIF p_TipoAccao = 3 THEN
        UPDATE DropDowns SET Texto = p_Descricao, Estado = IFNULL(p_Estado, Estado) WHERE TipoDados = p_TipoDados AND ID = p_ID;
    ELSEIF p_TipoAccao = 4 THEN
        DELETE FROM DropDowns WHERE TipoDados = p_TipoDados AND ID = p_ID;
    ELSE
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'TipoAccao desconhecido: 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar.';
    END IF;
    INSERT INTO ReferenciaAlteracoes (Tabela, IDRegisto, TipoAccao, UserID, DataAlteracao) VALUES (p_Tabela, v_ID, p_TipoAccao, p_UserID, NOW());
END //

DROP PROCEDURE IF EXISTS REP_GerirChamadas //
CREATE PROCEDURE REP_GerirChamadas(IN p_TipoAccao INT, IN p_IDChamada INT, IN p_Descricao VARCHAR(200), IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    IF p_TipoAccao = 1 THEN
        SELECT ID AS IDChamada, Texto AS Descricao, Estado FROM DropDowns WHERE TipoDados = 14 ORDER BY ID;
    ELSE
        CALL REP_GerirDropDown(14, 'Chamadas', p_TipoAccao, p_IDChamada, p_Descricao, p_Estado, p_UserID);
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirEpocas //
CREATE PROCEDURE REP_GerirEpocas(IN p_TipoAccao INT, IN p_IDEpoca INT, IN p_Descricao VARCHAR(200), IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    IF p_TipoAccao = 1 THEN
        SELECT ID AS IDEpoca, Texto AS Descricao, Estado FROM DropDowns WHERE TipoDados = 13 ORDER BY ID;
    ELSE
        CALL REP_GerirDropDown(13, 'Epocas', p_TipoAccao, p_IDEpoca, p_Descricao, p_Estado, p_UserID);
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirFases //
CREATE PROCEDURE REP_GerirFases(IN p_TipoAccao INT, IN p_IDFase INT, IN p_Descricao VARCHAR(200), IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    IF p_TipoAccao = 1 THEN
        SELECT ID AS IDFase, Texto AS Descricao, Estado FROM DropDowns WHERE TipoDados = 8 ORDER BY ID;
    ELSE
        CALL REP_GerirDropDown(8, 'Fases', p_TipoAccao, p_IDFase, p_Descricao, p_Estado, p_UserID);
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirModoPagamento //
CREATE PROCEDURE REP_GerirModoPagamento(IN p_TipoAccao INT, IN p_IDModoPagamento INT, IN p_Descricao VARCHAR(200), IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    IF p_TipoAccao = 1 THEN
        SELECT ID AS IDModoPagamento, Texto AS Descricao, Estado FROM DropDowns WHERE TipoDados = 10 ORDER BY ID;
    ELSE
        CALL REP_GerirDropDown(10, 'ModoPagamento', p_TipoAccao, p_IDModoPagamento, p_Descricao, p_Estado, p_UserID);
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirMotivoGuia //
CREATE PROCEDURE REP_GerirMotivoGuia(IN p_TipoAccao INT, IN p_IDMotivoGuia INT, IN p_Descricao VARCHAR(200), IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    IF p_TipoAccao = 1 THEN
        SELECT ID AS IDMotivoGuia, Texto AS Descricao, Estado FROM DropDowns WHERE TipoDados = 11 ORDER BY ID;
    ELSE
        CALL REP_GerirDropDown(11, 'MotivosGuia', p_TipoAccao, p_IDMotivoGuia, p_Descricao, p_Estado, p_UserID);
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirMotivoAlteracaoEntidade //
CREATE PROCEDURE REP_GerirMotivoAlteracaoEntidade(IN p_TipoAccao INT, IN p_IDMotivoAlteracao INT, IN p_Descricao VARCHAR(200), IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    IF p_TipoAccao = 1 THEN
        SELECT ID AS IDMotivoAlteracao, Texto AS Descricao, Estado FROM DropDowns WHERE TipoDados = 19 ORDER BY ID;
    ELSE
        CALL REP_GerirDropDown(19, 'MotivosModificacao', p_TipoAccao, p_IDMotivoAlteracao, p_Descricao, p_Estado, p_UserID);
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirProdutosServicosGrupos //
CREATE PROCEDURE REP_GerirProdutosServicosGrupos(IN p_TipoAccao INT, IN p_IDGrupoProdutos INT, IN p_Descricao VARCHAR(200), IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    IF p_TipoAccao = 1 THEN
        SELECT ID AS IDGrupoProdutos, Texto AS Descricao, Estado FROM DropDowns WHERE TipoDados = 29 ORDER BY ID;
    ELSE
        CALL REP_GerirDropDown(29, 'ProdutosServicosGrupos', p_TipoAccao, p_IDGrupoProdutos, p_Descricao, p_Estado, p_UserID);
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirProdutosServicosTipos //
CREATE PROCEDURE REP_GerirProdutosServicosTipos(IN p_TipoAccao INT, IN p_IDTipoProdutos INT, IN p_Descricao VARCHAR(200), IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    IF p_TipoAccao = 1 THEN
        SELECT ID AS IDTipoProdutos, Texto AS Descricao, Estado FROM DropDowns WHERE TipoDados = 30 ORDER BY ID;
    ELSE
        CALL REP_GerirDropDown(30, 'ProdutosServicosTipos', p_TipoAccao, p_IDTipoProdutos, p_Descricao, p_Estado, p_UserID);
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirDocsIdentificacao //
CREATE PROCEDURE REP_GerirDocsIdentificacao(IN p_TipoAccao INT, IN p_IDDI INT, IN p_Abrev VARCHAR(10), IN p_Descricao VARCHAR(100),
                                            IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    DECLARE v_ID INT DEFAULT p_IDDI;
    IF p_TipoAccao = 1 THEN
        SELECT IDDI, Abrev, Descricao, Estado FROM DocumentosIdentificacao ORDER BY IDDI;
    ELSEIF p_TipoAccao = 2 THEN
        SET v_ID = (SELECT IFNULL(MAX(IDDI), 0) + 1 FROM DocumentosIdentificacao);
        INSERT INTO DocumentosIdentificacao (IDDI, Abrev, Descricao, Estado) VALUES (v_ID, p_Abrev, p_Descricao, IFNULL(p_Estado, 1));
    ELSEIF p_TipoAccao = 3 THEN
        UPDATE DocumentosIdentificacao SET Abrev = p_Abrev, Descricao = p_Descricao, Estado = IFNULL(p_Estado, Estado) WHERE IDDI = p_IDDI;
    ELSEIF p_TipoAccao = 4 THEN
        DELETE FROM DocumentosIdentificacao WHERE IDDI = p_IDDI;
    ELSE
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'TipoAccao desconhecido: 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar.';
    END IF;
    IF p_TipoAccao > 1 THEN
        INSERT INTO ReferenciaAlteracoes (Tabela, IDRegisto, TipoAccao, UserID, DataAlteracao) VALUES ('DocumentosIdentificacao', v_ID, p_TipoAccao, p_UserID, NOW());
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirImpostos //
CREATE PROCEDURE REP_GerirImpostos(IN p_TipoAccao INT, IN p_IDImposto INT, IN p_Descricao VARCHAR(100), IN p_Taxa DOUBLE,
                                   IN p_IDProduto INT, IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    DECLARE v_ID INT DEFAULT p_IDImposto;
    IF p_TipoAccao = 1 THEN
        SELECT i.IDImposto, i.Descricao, i.Taxa, i.IDProduto, p.Descricao AS Produto, i.Estado
        FROM Impostos i LEFT JOIN ProdutosServicos p ON p.IDProduto = i.IDProduto ORDER BY i.IDImposto;
    ELSEIF p_TipoAccao = 2 THEN
        SET v_ID = (SELECT IFNULL(MAX(IDImposto), 0) + 1 FROM Impostos);
        INSERT INTO Impostos (IDImposto, Descricao, Taxa, IDProduto, Estado) VALUES (v_ID, p_Descricao, IFNULL(p_Taxa, 0), p_IDProduto, IFNULL(p_Estado, 1));
    ELSEIF p_TipoAccao = 3 THEN
        UPDATE Impostos SET Descricao = p_Descricao, Taxa = IFNULL(p_Taxa, 0), IDProduto = p_IDProduto, Estado = IFNULL(p_Estado, Estado)
        WHERE IDImposto = p_IDImposto;
    ELSEIF p_TipoAccao = 4 THEN
        DELETE FROM Impostos WHERE IDImposto = p_IDImposto;
    ELSE
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'TipoAccao desconhecido: 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar.';
    END IF;
    IF p_TipoAccao > 1 THEN
        INSERT INTO ReferenciaAlteracoes (Tabela, IDRegisto, TipoAccao, UserID, DataAlteracao) VALUES ('Impostos', v_ID, p_TipoAccao, p_UserID, NOW());
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirPaises //
CREATE PROCEDURE REP_GerirPaises(IN p_TipoAccao INT, IN p_IDPais INT, IN p_Descricao VARCHAR(100), IN p_Nacionalidade VARCHAR(100),
                                 IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    DECLARE v_ID INT DEFAULT p_IDPais;
    IF p_TipoAccao = 1 THEN
        SELECT IDPais, Pais AS Descricao, Nacionalidade, Estado FROM Paises ORDER BY Pais;
    ELSEIF p_TipoAccao = 2 THEN
        SET v_ID = (SELECT IFNULL(MAX(IDPais), 0) + 1 FROM Paises);
        INSERT INTO Paises (IDPais, Pais, Nacionalidade, Estado) VALUES (v_ID, p_Descricao, p_Nacionalidade, IFNULL(p_Estado, 1));
    ELSEIF p_TipoAccao = 3 THEN
        UPDATE Paises SET Pais = p_Descricao, Nacionalidade = p_Nacionalidade, Estado = IFNULL(p_Estado, Estado) WHERE IDPais = p_IDPais;
    ELSEIF p_TipoAccao = 4 THEN
        DELETE FROM Paises WHERE IDPais = p_IDPais;
    ELSE
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'TipoAccao desconhecido: 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar.';
    END IF;
    IF p_TipoAccao > 1 THEN
        INSERT INTO ReferenciaAlteracoes (Tabela, IDRegisto, TipoAccao, UserID, DataAlteracao) VALUES ('Paises', v_ID, p_TipoAccao, p_UserID, NOW());
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirProdutosServicos //
CREATE PROCEDURE REP_GerirProdutosServicos(IN p_TipoAccao INT, IN p_IDProduto INT, IN p_Descricao VARCHAR(200), IN p_IDUnidade INT,
                                           IN p_IDGrupoProdutos INT, IN p_IDTipoProdutos INT, IN p_IDImpostos INT,
                                           IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    DECLARE v_ID INT DEFAULT p_IDProduto;
    IF p_TipoAccao = 1 THEN
        SELECT p.IDProduto, p.Descricao, p.Valor, p.IDUnidade, u.Texto AS Unidade, p.IDGrupoProdutos, g.Texto AS GrupoProdutos,
               p.IDTipoProdutos, t.Texto AS TipoProdutos, p.IDImpostos, i.Descricao AS Imposto, i.Taxa, p.Estado
        FROM ProdutosServicos p
        LEFT JOIN DropDowns u ON u.TipoDados = 28 AND u.ID = p.IDUnidade
        LEFT JOIN DropDowns g ON g.TipoDados = 29 AND g.ID = p.IDGrupoProdutos
        LEFT JOIN DropDowns t ON t.TipoDados = 30 AND t.ID = p.IDTipoProdutos
        LEFT JOIN Impostos i ON i.IDImposto = p.IDImpostos
        ORDER BY p.IDProduto;
    ELSEIF p_TipoAccao = 2 THEN
        SET v_ID = (SELECT IFNULL(MAX(IDProduto), 0) + 1 FROM ProdutosServicos);
        INSERT INTO ProdutosServicos (IDProduto, Descricao, IDUnidade, IDGrupoProdutos, IDTipoProdutos, IDImpostos, Estado)
        VALUES (v_ID, p_Descricao, p_IDUnidade, p_IDGrupoProdutos, p_IDTipoProdutos, p_IDImpostos, IFNULL(p_Estado, 1));
    ELSEIF p_TipoAccao = 3 THEN
        UPDATE ProdutosServicos SET Descricao = p_Descricao, IDUnidade = p_IDUnidade, IDGrupoProdutos = p_IDGrupoProdutos,
               IDTipoProdutos = p_IDTipoProdutos, IDImpostos = p_IDImpostos, Estado = IFNULL(p_Estado, Estado)
        WHERE IDProduto = p_IDProduto;
    ELSEIF p_TipoAccao = 4 THEN
        DELETE FROM ProdutosServicos WHERE IDProduto = p_IDProduto;
    ELSE
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'TipoAccao desconhecido: 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar.';
    END IF;
    IF p_TipoAccao > 1 THEN
        INSERT INTO ReferenciaAlteracoes (Tabela, IDRegisto, TipoAccao, UserID, DataAlteracao) VALUES ('ProdutosServicos', v_ID, p_TipoAccao, p_UserID, NOW());
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirTabelaPrecos //
CREATE PROCEDURE REP_GerirTabelaPrecos(IN p_TipoAccao INT, IN p_IDTabelaPrecos INT, IN p_DataEntradaVigor DATETIME, IN p_EpocaVenatoria VARCHAR(20),
                                       IN p_Descricao VARCHAR(200), IN p_IDProduto INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT,
                                       IN p_IDModalidadeTipoServ INT, IN p_IDTipoMoeda INT, IN p_ValorUnitarioVenda DOUBLE,
                                       IN p_ValorUnitarioCusto DOUBLE, IN p_PercVendaCusto DOUBLE, IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    DECLARE v_ID INT DEFAULT p_IDTabelaPrecos;
    IF p_TipoAccao = 1 THEN
        SELECT tp.IDTabelaPrecos, tp.Descricao, tp.DataEntradaVigor, tp.EpocaVenatoria, tp.IDProduto, p.Descricao AS Produto,
               tp.IDTipoExame, te.Descricao AS TipoExame, tp.IDTipoProva, tv.Descricao AS TipoProva,
               tp.IDModalidadeTipoServ, m.Texto AS ModalidadeTipoServ, tp.IDTipoMoeda, mo.Simbolo,
               tp.ValorUnitarioVenda, tp.ValorUnitarioCusto, tp.PercVendaCusto, tp.Estado
        FROM TabelaPrecos tp
        LEFT JOIN ProdutosServicos p ON p.IDProduto = tp.IDProduto
        LEFT JOIN TiposExame te ON te.IDTipoExame = tp.IDTipoExame
        LEFT JOIN TiposProva tv ON tv.IDTipoProva = tp.IDTipoProva
        LEFT JOIN DropDowns m ON m.TipoDados = 31 AND m.ID = tp.IDModalidadeTipoServ
        LEFT JOIN TiposMoeda mo ON mo.IDTipoMoeda = tp.IDTipoMoeda
        ORDER BY tp.IDProduto, tp.DataEntradaVigor DESC;
    ELSEIF p_TipoAccao = 2 THEN
        INSERT INTO TabelaPrecos (Descricao, DataEntradaVigor, EpocaVenatoria, IDProduto, IDTipoExame, IDTipoProva, IDModalidadeTipoServ,
                                  IDTipoMoeda, ValorUnitarioVenda, ValorUnitarioCusto, PercVendaCusto, Estado)
        VALUES (p_Descricao, p_DataEntradaVigor, p_EpocaVenatoria, p_IDProduto, p_IDTipoExame, p_IDTipoProva, p_IDModalidadeTipoServ,
                IFNULL(p_IDTipoMoeda, 1), IFNULL(p_ValorUnitarioVenda, 0), IFNULL(p_ValorUnitarioCusto, 0), IFNULL(p_PercVendaCusto, 0), IFNULL(p_Estado, 1));
        SET v_ID = LAST_INSERT_ID();
    ELSEIF p_TipoAccao = 3 THEN
        UPDATE TabelaPrecos SET Descricao = p_Descricao, DataEntradaVigor = p_DataEntradaVigor, EpocaVenatoria = p_EpocaVenatoria,
               IDProduto = p_IDProduto, IDTipoExame = p_IDTipoExame, IDTipoProva = p_IDTipoProva, IDModalidadeTipoServ = p_IDModalidadeTipoServ,
               IDTipoMoeda = IFNULL(p_IDTipoMoeda, IDTipoMoeda), ValorUnitarioVenda = IFNULL(p_ValorUnitarioVenda, 0),
               ValorUnitarioCusto = IFNULL(p_ValorUnitarioCusto, 0), PercVendaCusto = IFNULL(p_PercVendaCusto, 0), Estado = IFNULL(p_Estado, Estado)
        WHERE IDTabelaPrecos = p_IDTabelaPrecos;
    ELSEIF p_TipoAccao = 4 THEN
        DELETE FROM TabelaPrecos WHERE IDTabelaPrecos = p_IDTabelaPrecos;
    ELSE
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'TipoAccao desconhecido: 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar.';
    END IF;
    IF p_TipoAccao > 1 THEN
        INSERT INTO ReferenciaAlteracoes (Tabela, IDRegisto, TipoAccao, UserID, DataAlteracao) VALUES ('TabelaPrecos', v_ID, p_TipoAccao, p_UserID, NOW());
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirTiposExame //
CREATE PROCEDURE REP_GerirTiposExame(IN p_TipoAccao INT, IN p_IDTipoExame INT, IN p_Descricao VARCHAR(200), IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    DECLARE v_ID INT DEFAULT p_IDTipoExame;
    IF p_TipoAccao = 1 THEN
        SELECT IDTipoExame, Descricao, IDProduto, Estado FROM TiposExame ORDER BY IDTipoExame;
    ELSEIF p_TipoAccao = 2 THEN
        SET v_ID = (SELECT IFNULL(MAX(IDTipoExame), 0) + 1 FROM TiposExame);
        INSERT INTO TiposExame (IDTipoExame, Descricao, IDApplication, Estado) VALUES (v_ID, p_Descricao, 1, IFNULL(p_Estado, 1));
    ELSEIF p_TipoAccao = 3 THEN
        UPDATE TiposExame SET Descricao = p_Descricao, Estado = IFNULL(p_Estado, Estado) WHERE IDTipoExame = p_IDTipoExame;
    ELSEIF p_TipoAccao = 4 THEN
        DELETE FROM TiposExame WHERE IDTipoExame = p_IDTipoExame;
    ELSE
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'TipoAccao desconhecido: 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar.';
    END IF;
    IF p_TipoAccao > 1 THEN
        INSERT INTO ReferenciaAlteracoes (Tabela, IDRegisto, TipoAccao, UserID, DataAlteracao) VALUES ('TiposExame', v_ID, p_TipoAccao, p_UserID, NOW());
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirTiposProva //
CREATE PROCEDURE REP_GerirTiposProva(IN p_TipoAccao INT, IN p_IDTipoProva INT, IN p_Descricao VARCHAR(100), IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    DECLARE v_ID INT DEFAULT p_IDTipoProva;
    IF p_TipoAccao = 1 THEN
        SELECT IDTipoProva, Descricao, Estado FROM TiposProva ORDER BY IDTipoProva;
    ELSEIF p_TipoAccao = 2 THEN
        SET v_ID = (SELECT IFNULL(MAX(IDTipoProva), 0) + 1 FROM TiposProva);
        INSERT INTO TiposProva (IDTipoProva, Descricao, Estado) VALUES (v_ID, p_Descricao, IFNULL(p_Estado, 1));
    ELSEIF p_TipoAccao = 3 THEN
        UPDATE TiposProva SET Descricao = p_Descricao, Estado = IFNULL(p_Estado, Estado) WHERE IDTipoProva = p_IDTipoProva;
    ELSEIF p_TipoAccao = 4 THEN
        DELETE FROM TiposProva WHERE IDTipoProva = p_IDTipoProva;
    ELSE
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'TipoAccao desconhecido: 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar.';
    END IF;
    IF p_TipoAccao > 1 THEN
        INSERT INTO ReferenciaAlteracoes (Tabela, IDRegisto, TipoAccao, UserID, DataAlteracao) VALUES ('TiposProva', v_ID, p_TipoAccao, p_UserID, NOW());
    END IF;
END //

DROP PROCEDURE IF EXISTS REP_GerirTiposEntidade //
CREATE PROCEDURE REP_GerirTiposEntidade(IN p_TipoAccao INT, IN p_IDTiposEntidade INT, IN p_Descricao VARCHAR(100), IN p_Singulares INT,
                                        IN p_Estado INT, IN p_UserID BIGINT)
BEGIN
    DECLARE v_ID INT DEFAULT p_IDTiposEntidade;
    IF p_TipoAccao = 1 THEN
        SELECT IDTiposEntidade, Descricao, Singular AS Singulares, Estado FROM TiposEntidade ORDER BY IDTiposEntidade;
    ELSEIF p_TipoAccao = 2 THEN
        SET v_ID = (SELECT IFNULL(MAX(IDTiposEntidade), 0) + 1 FROM TiposEntidade);
        INSERT INTO TiposEntidade (IDTiposEntidade, Descricao, Singular, Estado) VALUES (v_ID, p_Descricao, IFNULL(p_Singulares, 1) <> 0, IFNULL(p_Estado, 1));
    ELSEIF p_TipoAccao = 3 THEN
        UPDATE TiposEntidade SET Descricao = p_Descricao, Singular = IFNULL(p_Singulares, Singular) <> 0, Estado = IFNULL(p_Estado, Estado)
        WHERE IDTiposEntidade = p_IDTiposEntidade;
    ELSEIF p_TipoAccao = 4 THEN
        DELETE FROM TiposEntidade WHERE IDTiposEntidade = p_IDTiposEntidade;
    ELSE
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'TipoAccao desconhecido: 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar.';
    END IF;
    IF p_TipoAccao > 1 THEN
        INSERT INTO ReferenciaAlteracoes (Tabela, IDRegisto, TipoAccao, UserID, DataAlteracao) VALUES ('TiposEntidade', v_ID, p_TipoAccao, p_UserID, NOW());
    END IF;
END //

-- Motivos de requerimento (TiposRequerimento): um motivo novo fica sem produto de taxa (0) e
-- sem condição, isto é, não é oferecido a ninguém até lhe serem dados.
DROP PROCEDURE IF EXISTS REP_GerirTiposRequerimentos //
CREATE PROCEDURE REP_GerirTiposRequerimentos(IN p_TipoAccao INT, IN p_IDTipoRequerimento INT, IN p_Descricao VARCHAR(200), IN p_AuxFilter CHAR(1),
                                             IN p_Estado INT, IN p_RegistaNovaCarta INT, IN p_UserID BIGINT)
BEGIN
    DECLARE v_ID INT DEFAULT p_IDTipoRequerimento;
    IF p_TipoAccao = 1 THEN
        SELECT IDTipoRequerimento, Descricao, AuxFilter, Activo AS Estado, RegistaNovaCarta, IDProduto, Condicao
        FROM TiposRequerimento ORDER BY IDTipoRequerimento;
    ELSEIF p_TipoAccao = 2 THEN
        SET v_ID = (SELECT IFNULL(MAX(IDTipoRequerimento), 0) + 1 FROM TiposRequerimento);
        INSERT INTO TiposRequerimento (IDTipoRequerimento, Descricao, IDProduto, Condicao, RegistaNovaCarta, AuxFilter, Activo)
        VALUES (v_ID, p_Descricao, 0, '', IFNULL(p_RegistaNovaCarta, 0) <> 0, p_AuxFilter, IFNULL(p_Estado, 1) <> 0);
    ELSEIF p_TipoAccao = 3 THEN
        UPDATE TiposRequerimento SET Descricao = p_Descricao, AuxFilter = p_AuxFilter, Activo = IFNULL(p_Estado, Activo) <> 0,
               RegistaNovaCarta = IFNULL(p_RegistaNovaCarta, RegistaNovaCarta) <> 0
        WHERE IDTipoRequerimento = p_IDTipoRequerimento;
    ELSEIF p_TipoAccao = 4 THEN
        DELETE FROM TiposRequerimento WHERE IDTipoRequerimento = p_IDTipoRequerimento;
    ELSE
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'TipoAccao desconhecido: 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar.';
    END IF;
    IF p_TipoAccao > 1 THEN
        INSERT INTO ReferenciaAlteracoes (Tabela, IDRegisto, TipoAccao, UserID, DataAlteracao) VALUES ('TiposRequerimento', v_ID, p_TipoAccao, p_UserID, NOW());
    END IF;
END //

-- Códigos postais (CodigosPostais): @CodigoPostal = 4 dígitos, @CodigoAux = 3 dígitos. Na consulta
-- os três textos filtram (início do código, designação contida); um código novo fica na freguesia dos
-- códigos com os mesmos 4 dígitos.
DROP PROCEDURE IF EXISTS REP_GerirCodigosPostais //
CREATE PROCEDURE REP_GerirCodigosPostais(IN p_TipoAccao INT, IN p_IDCodigoPostal INT, IN p_CodigoPostal VARCHAR(10), IN p_CodigoAux VARCHAR(10),
                                         IN p_Descricao VARCHAR(100), IN p_UserID BIGINT)
BEGIN
    DECLARE v_ID INT DEFAULT p_IDCodigoPostal;
    DECLARE v_IDDA INT;
    IF p_TipoAccao = 1 THEN
        SELECT c.IDCodigoPostal, c.CPostal1 AS CodigoPostal, c.CPostal2 AS CodigoAux, c.Descricao, c.IDDA, d.Descricao AS Freguesia
        FROM CodigosPostais c LEFT JOIN DivisaoAdministrativa d ON d.IDDivisaoAdministrativa = c.IDDA
        WHERE (IFNULL(p_CodigoPostal, '') = '' OR c.CPostal1 LIKE CONCAT(p_CodigoPostal, '%'))
          AND (IFNULL(p_CodigoAux, '') = '' OR c.CPostal2 LIKE CONCAT(p_CodigoAux, '%'))
          AND (IFNULL(p_Descricao, '') = '' OR c.Descricao LIKE CONCAT('%', p_Descricao, '%'))
        ORDER BY c.CPostal1, c.CPostal2;
    ELSEIF p_TipoAccao = 2 THEN
        SET v_IDDA = (SELECT MIN(IDDA) FROM CodigosPostais WHERE CPostal1 = p_CodigoPostal);
        IF v_IDDA IS NULL THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Não há códigos postais com estes 4 dígitos: a freguesia do código novo é desconhecida.';
        END IF;
        INSERT INTO CodigosPostais (CPostal1, CPostal2, Descricao, IDDA) VALUES (p_CodigoPostal, p_CodigoAux, p_Descricao, v_IDDA);
        SET v_ID = LAST_INSERT_ID();
    ELSEIF p_TipoAccao = 3 THEN
        UPDATE CodigosPostais SET CPostal1 = p_CodigoPostal, CPostal2 = p_CodigoAux, Descricao = p_Descricao WHERE IDCodigoPostal = p_IDCodigoPostal;
    ELSEIF p_TipoAccao = 4 THEN
        DELETE FROM CodigosPostais WHERE IDCodigoPostal = p_IDCodigoPostal;
    ELSE
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'TipoAccao desconhecido: 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar.';
    END IF;
    IF p_TipoAccao > 1 THEN
        INSERT INTO ReferenciaAlteracoes (Tabela, IDRegisto, TipoAccao, UserID, DataAlteracao) VALUES ('CodigosPostais', v_ID, p_TipoAccao, p_UserID, NOW());
    END IF;
END //

-- Separadores de um processo, por ordem.
DROP PROCEDURE IF EXISTS REP_GetProcessoTabs //
CREATE PROCEDURE REP_GetProcessoTabs(IN p_IDProcesso INT)
BEGIN
    SELECT IDProcesso, IDTab, Nome, Controlo FROM ProcessoTabs WHERE IDProcesso = p_IDProcesso ORDER BY IDTab;
END //

-- Junta ao processo, depois dos que já tem, um separador por cada elemento filho da raiz do XML
-- (<Tabs><Tab Nome="..." Controlo="~/Ctls/..."/></Tabs>).
DROP PROCEDURE IF EXISTS REP_AdicionaTabs //
CREATE PROCEDURE REP_AdicionaTabs(IN p_IDProcesso INT, IN p_XML TEXT, IN p_IDAccount BIGINT)
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE n INT DEFAULT ExtractValue(p_XML, 'count(/*/*)');
    DECLARE v_Tab INT DEFAULT (SELECT IFNULL(MAX(IDTab), 0) FROM ProcessoTabs WHERE IDProcesso = p_IDProcesso);
    WHILE i <= n DO
        INSERT INTO ProcessoTabs (IDProcesso, IDTab, Nome, Controlo, IDAccount, DataRegisto)
        VALUES (p_IDProcesso, v_Tab + i, ExtractValue(p_XML, CONCAT('/*/*[', i, ']/@Nome')),
                NULLIF(ExtractValue(p_XML, CONCAT('/*/*[', i, ']/@Controlo')), ''), p_IDAccount, NOW());
        SET i = i + 1;
    END WHILE;
END //

-- Parâmetros da aplicação que o backoffice pode alterar.
DROP PROCEDURE IF EXISTS EX_GetAdminParametersAllowChange //
CREATE PROCEDURE EX_GetAdminParametersAllowChange()
BEGIN
    SELECT IDParameter, CodParameter, Descricao, ParameterValue FROM AdminParameter WHERE AllowChange = 1 ORDER BY CodParameter;
END //

DROP PROCEDURE IF EXISTS EX_ActualizarAdminParameter //
CREATE PROCEDURE EX_ActualizarAdminParameter(IN p_IDParameter INT, IN p_Descricao VARCHAR(200), IN p_value VARCHAR(255))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM AdminParameter WHERE IDParameter = p_IDParameter AND AllowChange = 1) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Este parâmetro não existe ou não pode ser alterado.';
    END IF;
    UPDATE AdminParameter SET Descricao = p_Descricao, ParameterValue = p_value WHERE IDParameter = p_IDParameter;
END //

-- Texto de ajuda de um ecrã: grava (cria ou substitui) e apaga.
DROP PROCEDURE IF EXISTS EX_UpdateHelperContext //
CREATE PROCEDURE EX_UpdateHelperContext(IN p_HelperName VARCHAR(100), IN p_HelperHTML TEXT, IN p_IDUser INT)
BEGIN
    INSERT INTO Helper (HelperName, HelperContext, HelperHTML, IDUser, DataAlteracao) VALUES (p_HelperName, '', p_HelperHTML, p_IDUser, NOW())
    ON DUPLICATE KEY UPDATE HelperHTML = p_HelperHTML, IDUser = p_IDUser, DataAlteracao = NOW();
END //

DROP PROCEDURE IF EXISTS EX_DeleteHelperContext //
CREATE PROCEDURE EX_DeleteHelperContext(IN p_HelperName VARCHAR(100))
BEGIN
    DELETE FROM Helper WHERE HelperName = p_HelperName;
END //

-- ---------------------------------------------------------------------------------------------
-- Moeda, modelos de mail, preferências, valores por omissão e listas auxiliares
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS COM_Select_SimboloMoeda //
CREATE PROCEDURE COM_Select_SimboloMoeda(IN p_IDTipoMoeda INT)
BEGIN
    SELECT Simbolo, Descricao FROM TiposMoeda WHERE IDTipoMoeda = p_IDTipoMoeda;
END //

-- Modelos de mail automático, por ID ou por chave (Codigo); sem nenhum dos dois, todos.
DROP PROCEDURE IF EXISTS COM_SELECT_AutoEmailMensagem //
CREATE PROCEDURE COM_SELECT_AutoEmailMensagem(IN p_ID INT, IN p_KeyIdent VARCHAR(50))
BEGIN
    SELECT IDTemplate AS ID, Codigo AS KeyIdent, Assunto, Mensagem, MensagemHTML, IsHtml
    FROM AutoEmailMensagem
    WHERE (p_ID IS NULL OR IDTemplate = p_ID) AND (p_KeyIdent IS NULL OR Codigo = p_KeyIdent)
    ORDER BY Codigo;
END //

-- @Accao 1: lista os modelos; 2: grava um (novo sem @IDTemplate, senão actualiza esse).
DROP PROCEDURE IF EXISTS APP_EmailTemplate //
CREATE PROCEDURE APP_EmailTemplate(IN p_Accao INT, IN p_IDTemplate INT, IN p_Codigo VARCHAR(50), IN p_Assunto VARCHAR(200),
                                   IN p_Mensagem TEXT, IN p_MensagemHTML TEXT, IN p_IsHtml TINYINT(1), IN p_UserID BIGINT)
BEGIN
    IF p_Accao = 1 THEN
        SELECT IDTemplate, Codigo, Assunto, Mensagem, MensagemHTML, IsHtml, IDUser, DataAlteracao FROM AutoEmailMensagem ORDER BY Codigo;
    ELSEIF p_Accao = 2 AND p_IDTemplate IS NULL THEN
        INSERT INTO AutoEmailMensagem (Codigo, Assunto, Mensagem, MensagemHTML, IsHtml, IDUser, DataAlteracao)
        VALUES (p_Codigo, p_Assunto, p_Mensagem, p_MensagemHTML, IFNULL(p_IsHtml, 0), p_UserID, NOW());
    ELSEIF p_Accao = 2 THEN
        UPDATE AutoEmailMensagem SET Codigo = p_Codigo, Assunto = p_Assunto, Mensagem = p_Mensagem, MensagemHTML = p_MensagemHTML,
               IsHtml = IFNULL(p_IsHtml, 0), IDUser = p_UserID, DataAlteracao = NOW()
        WHERE IDTemplate = p_IDTemplate;
    ELSE
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Accao desconhecida: 1 listar, 2 gravar.';
    END IF;
END //

DROP PROCEDURE IF EXISTS uspSelectPreferencia //
CREATE PROCEDURE uspSelectPreferencia(IN p_IDAccount BIGINT, IN p_Codigo VARCHAR(50))
BEGIN
    SELECT Valor FROM Preferencias WHERE IDAccount = p_IDAccount AND Codigo = p_Codigo;
END //

DROP PROCEDURE IF EXISTS uspSetPreferencia //
CREATE PROCEDURE uspSetPreferencia(IN p_IDAccount BIGINT, IN p_Codigo VARCHAR(50), IN p_Value VARCHAR(250))
BEGIN
    INSERT INTO Preferencias (IDAccount, Codigo, Valor) VALUES (p_IDAccount, p_Codigo, p_Value)
    ON DUPLICATE KEY UPDATE Valor = p_Value;
END //

-- Valor por omissão pelo nome (NULL quando não existe).
DROP PROCEDURE IF EXISTS USPDevolveValorDefault //
CREATE PROCEDURE USPDevolveValorDefault(IN p_NomeDefault VARCHAR(50), OUT p_ValorDefault VARCHAR(50))
BEGIN
    SET p_ValorDefault = (SELECT ValorDefault FROM ValoresDefault WHERE NomeDefault = p_NomeDefault);
END //

DROP PROCEDURE IF EXISTS GetDescricaoEpoca //
CREATE PROCEDURE GetDescricaoEpoca(IN p_IDEpoca INT)
BEGIN
    SELECT Texto AS Descricao FROM DropDowns WHERE TipoDados = 13 AND ID = p_IDEpoca;
END //

-- Datas e horas das sessões planeadas de um exame (ID = IDPlanoExame), para uma combo.
DROP PROCEDURE IF EXISTS EX_SelectDropDownDataHoraExame //
CREATE PROCEDURE EX_SelectDropDownDataHoraExame(IN p_Ano INT, IN p_IDEpoca INT, IN p_IDDistrito INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT)
BEGIN
    SELECT IDPlanoExame AS ID, CONCAT(DATE_FORMAT(DataHoraExame, '%d-%m-%Y %H:%i'), ' - ', LocalExame) AS Texto, DataHoraExame
    FROM PlanoExame
    WHERE Ano = p_Ano AND IDEpoca = p_IDEpoca AND IDDistrito = p_IDDistrito AND IDTipoExame = p_IDTipoExame
      AND IDTipoProva = p_IDTipoProva AND Status = 1
    ORDER BY DataHoraExame;
END //

-- ---------------------------------------------------------------------------------------------
-- Relatórios (ReportsFactory) e listagens (ListagemConsultasFactory), sobre V_CandidatosSessoes.
-- Um filtro numérico NULL ou <= 0 (as combos mandam -1) quer dizer "todos".
-- ---------------------------------------------------------------------------------------------

-- Convocatórias: inscrições pagas ou validadas ainda inscritas nas sessões pedidas; @All = todos os distritos.
DROP PROCEDURE IF EXISTS USPDevolveInscricoesConvocatorias //
CREATE PROCEDURE USPDevolveInscricoesConvocatorias(IN p_IDDistrito INT, IN p_All TINYINT(1), IN p_Ano INT, IN p_IDEpoca INT, IN p_IDChamada INT,
                                                   IN p_IDTipoExame INT, IN p_SabeLer TINYINT(1), IN p_NSessao INT)
BEGIN
    SELECT IDInscricaoExames, IDInscricao, RefInscricao, NumeroConvocatoria, IDEntidade, NomeEntidade, DocIdentificacao, NDocDI,
           Morada, Localidade, CodigoPostal, DesignacaoPostal, Ano, Epoca, Chamada, TipoExame, TipoProva, Distrito, NumeroSessao,
           LocalExame, MoradaExame, DataHoraExame
    FROM V_CandidatosSessoes
    WHERE IDStatusInscricao IN (2, 3) AND IDStatus = 1
      AND (IFNULL(p_All, 0) = 1 OR p_IDDistrito IS NULL OR p_IDDistrito <= 0 OR IDDistrito = p_IDDistrito)
      AND Ano = p_Ano AND (p_IDEpoca IS NULL OR p_IDEpoca <= 0 OR IDEpoca = p_IDEpoca)
      AND (p_IDChamada IS NULL OR p_IDChamada <= 0 OR IDChamada = p_IDChamada)
      AND IDTipoExame = p_IDTipoExame AND (p_SabeLer IS NULL OR SabeLer = p_SabeLer)
      AND (p_NSessao IS NULL OR p_NSessao <= 0 OR NumeroSessao = p_NSessao)
    ORDER BY Distrito, DataHoraExame, NomeEntidade;
END //

-- Inscrição específica de um ano/época/chamada/exame: @TPPESQUISA 1 referência da inscrição,
-- 2 número do documento de identificação, 3 NIF.
DROP PROCEDURE IF EXISTS GEC_SELECT_InscricaoEspecifica //
CREATE PROCEDURE GEC_SELECT_InscricaoEspecifica(IN p_TPPESQUISA INT, IN p_NPESQUISA VARCHAR(50), IN p_ANO INT, IN p_IDEPOCA INT,
                                                IN p_IDCHAMADA INT, IN p_IDTIPOEXAME INT, IN p_IDUser BIGINT)
BEGIN
    IF p_TPPESQUISA NOT IN (1, 2, 3) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Tipo de pesquisa desconhecido: 1 referência, 2 documento de identificação, 3 NIF.';
    END IF;
    SELECT IDInscricaoExames, IDInscricao, RefInscricao, NumeroConvocatoria, IDEntidade, NomeEntidade, DocIdentificacao, NDocDI, NContribuinte,
           Morada, Localidade, CodigoPostal, DesignacaoPostal, Ano, Epoca, Chamada, TipoExame, TipoProva, Distrito, NumeroSessao,
           LocalExame, MoradaExame, DataHoraExame, Estado
    FROM V_CandidatosSessoes
    WHERE CASE p_TPPESQUISA WHEN 1 THEN RefInscricao WHEN 2 THEN NDocDI ELSE NContribuinte END = p_NPESQUISA
      AND Ano = p_ANO AND (p_IDEPOCA IS NULL OR p_IDEPOCA <= 0 OR IDEpoca = p_IDEPOCA)
      AND (p_IDCHAMADA IS NULL OR p_IDCHAMADA <= 0 OR IDChamada = p_IDCHAMADA)
      AND (p_IDTIPOEXAME IS NULL OR p_IDTIPOEXAME <= 0 OR IDTipoExame = p_IDTIPOEXAME)
      AND IDStatusInscricao <> 4
    ORDER BY DataHoraExame;
END //

-- Convocatória de uma inscrição pela referência (ou pelo número da inscrição).
DROP PROCEDURE IF EXISTS GEC_SELECT_InscricaoConvocatoria //
CREATE PROCEDURE GEC_SELECT_InscricaoConvocatoria(IN p_NPESQUISA VARCHAR(50), IN p_IDUser BIGINT)
BEGIN
    SELECT IDInscricaoExames, IDInscricao, RefInscricao, NumeroConvocatoria, IDEntidade, NomeEntidade, DocIdentificacao, NDocDI,
           Morada, Localidade, CodigoPostal, DesignacaoPostal, Ano, Epoca, Chamada, TipoExame, TipoProva, Distrito, NumeroSessao,
           LocalExame, MoradaExame, DataHoraExame
    FROM V_CandidatosSessoes
    WHERE (RefInscricao = p_NPESQUISA OR CAST(IDInscricao AS CHAR) = p_NPESQUISA) AND IDStatusInscricao <> 4 AND IDStatus = 1
    ORDER BY DataHoraExame;
END //

-- Pauta de uma sessão (candidatos por nome, com o resultado); sem @MostraFaltas = 1 os que faltaram não aparecem.
DROP PROCEDURE IF EXISTS USPRepPauta //
CREATE PROCEDURE USPRepPauta(IN p_IDDistrito INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDChamada INT, IN p_IDTipoExame INT,
                             IN p_IDTipoProva INT, IN p_NSessao INT, IN p_MostraFaltas INT)
BEGIN
    SELECT ROW_NUMBER() OVER (ORDER BY NomeEntidade, IDInscricaoExames) AS NumOrdem, IDInscricaoExames, NomeEntidade, DocIdentificacao,
           NDocDI, NumeroConvocatoria, RespostasCertas, RespostasErradas, Falta, ResultadoTeorico, ResultadoPratico, Estado,
           Ano, Epoca, Chamada, TipoExame, TipoProva, Distrito, NumeroSessao, LocalExame, DataHoraExame
    FROM V_CandidatosSessoes
    WHERE IDDistrito = p_IDDistrito AND Ano = p_Ano AND IDEpoca = p_IDEpoca AND IDChamada = p_IDChamada AND IDTipoExame = p_IDTipoExame
      AND IDTipoProva = p_IDTipoProva AND (p_NSessao IS NULL OR p_NSessao <= 0 OR NumeroSessao = p_NSessao)
      AND IDStatusInscricao <> 4 AND IDStatus <> 5 AND (IFNULL(p_MostraFaltas, 0) = 1 OR (Falta = 0 AND IDStatus <> 4))
    ORDER BY NumOrdem;
END //

DROP PROCEDURE IF EXISTS EX_USPRepPauta //
CREATE PROCEDURE EX_USPRepPauta(IN p_IDDistrito INT, IN p_Ano INT, IN p_IDTipoExame INT, IN p_IDEpoca INT, IN p_IDPlanoExame INT,
                                IN p_IDTipoProva INT, IN p_MostraFaltas INT)
BEGIN
    SELECT ROW_NUMBER() OVER (ORDER BY NomeEntidade, IDInscricaoExames) AS NumOrdem, IDInscricaoExames, NomeEntidade, DocIdentificacao,
           NDocDI, NumeroConvocatoria, RespostasCertas, RespostasErradas, Falta, ResultadoTeorico, ResultadoPratico, Estado,
           Ano, Epoca, Chamada, TipoExame, TipoProva, Distrito, NumeroSessao, LocalExame, DataHoraExame
    FROM V_CandidatosSessoes
    WHERE IDPlanoExame = p_IDPlanoExame AND IDDistrito = p_IDDistrito AND Ano = p_Ano AND IDEpoca = p_IDEpoca
      AND IDTipoExame = p_IDTipoExame AND IDTipoProva = p_IDTipoProva
      AND IDStatusInscricao <> 4 AND IDStatus <> 5 AND (IFNULL(p_MostraFaltas, 0) = 1 OR (Falta = 0 AND IDStatus <> 4))
    ORDER BY NumOrdem;
END //

-- Lista de resultados: @IDResultadoExame filtra o estado (2 aprovado, 3 reprovado, 4 faltou); @Infraccao
-- 'S' só quem tem processos de infracção, 'N' só quem não tem, outro valor todos.
DROP PROCEDURE IF EXISTS GEC_ListagemExameResultados //
CREATE PROCEDURE GEC_ListagemExameResultados(IN p_IDDistrito INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDChamada INT, IN p_IDTipoExame INT,
                                             IN p_Infraccao VARCHAR(10), IN p_IDResultadoExame INT)
BEGIN
    SELECT * FROM (
        SELECT v.IDInscricaoExames, v.NomeEntidade, v.DocIdentificacao, v.NDocDI, v.NContribuinte, v.Distrito, v.NumeroSessao, v.DataHoraExame,
               v.TipoExame, v.TipoProva, v.RespostasCertas, v.RespostasErradas, v.ResultadoTeorico, v.ResultadoPratico, v.IDStatus, v.Estado,
               IF(EXISTS (SELECT 1 FROM INF_Processos p WHERE p.IDEntidadeInfractora = v.IDEntidade), 'S', 'N') AS Infraccao
        FROM V_CandidatosSessoes v
        WHERE (p_IDDistrito IS NULL OR p_IDDistrito <= 0 OR v.IDDistrito = p_IDDistrito) AND v.Ano = p_Ano
          AND (p_IDEpoca IS NULL OR p_IDEpoca <= 0 OR v.IDEpoca = p_IDEpoca) AND (p_IDChamada IS NULL OR p_IDChamada <= 0 OR v.IDChamada = p_IDChamada)
          AND (p_IDTipoExame IS NULL OR p_IDTipoExame <= 0 OR v.IDTipoExame = p_IDTipoExame)
          AND (p_IDResultadoExame IS NULL OR p_IDResultadoExame <= 0 OR v.IDStatus = p_IDResultadoExame)
          AND v.IDStatusInscricao <> 4 AND v.IDStatus <> 5) r
    WHERE IFNULL(p_Infraccao, '') NOT IN ('S', 'N') OR Infraccao = p_Infraccao
    ORDER BY Distrito, DataHoraExame, NomeEntidade;
END //

DROP PROCEDURE IF EXISTS EX_GEC_ListagemExameResultados //
CREATE PROCEDURE EX_GEC_ListagemExameResultados(IN p_IDDistrito INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDChamada INT, IN p_IDTipoExame INT,
                                                IN p_Infraccao VARCHAR(10), IN p_IDResultadoExame INT, IN p_IDPlanoExame INT)
BEGIN
    SELECT * FROM (
        SELECT v.IDInscricaoExames, v.IDPlanoExame, v.NomeEntidade, v.DocIdentificacao, v.NDocDI, v.NContribuinte, v.Distrito, v.NumeroSessao,
               v.DataHoraExame, v.TipoExame, v.TipoProva, v.RespostasCertas, v.RespostasErradas, v.ResultadoTeorico, v.ResultadoPratico,
               v.IDStatus, v.Estado, IF(EXISTS (SELECT 1 FROM INF_Processos p WHERE p.IDEntidadeInfractora = v.IDEntidade), 'S', 'N') AS Infraccao
        FROM V_CandidatosSessoes v
        WHERE (p_IDPlanoExame IS NULL OR p_IDPlanoExame <= 0 OR v.IDPlanoExame = p_IDPlanoExame)
          AND (p_IDDistrito IS NULL OR p_IDDistrito <= 0 OR v.IDDistrito = p_IDDistrito) AND v.Ano = p_Ano
          AND (p_IDEpoca IS NULL OR p_IDEpoca <= 0 OR v.IDEpoca = p_IDEpoca) AND (p_IDChamada IS NULL OR p_IDChamada <= 0 OR v.IDChamada = p_IDChamada)
          AND (p_IDTipoExame IS NULL OR p_IDTipoExame <= 0 OR v.IDTipoExame = p_IDTipoExame)
          AND (p_IDResultadoExame IS NULL OR p_IDResultadoExame <= 0 OR v.IDStatus = p_IDResultadoExame)
          AND v.IDStatusInscricao <> 4 AND v.IDStatus <> 5) r
    WHERE IFNULL(p_Infraccao, '') NOT IN ('S', 'N') OR Infraccao = p_Infraccao
    ORDER BY Distrito, DataHoraExame, NomeEntidade;
END //

-- Imagem da pauta assinada de uma sessão (carregada por UploadImagePauta).
DROP PROCEDURE IF EXISTS EX_GetPautaAssinImage //
CREATE PROCEDURE EX_GetPautaAssinImage(IN p_IDPlanoExame INT)
BEGIN
    SELECT IDPlanoExame, Pauta AS Imagem, PautaFileType AS FileType FROM PlanoExame WHERE IDPlanoExame = p_IDPlanoExame AND Pauta IS NOT NULL;
END //

-- Júri de uma sessão (@NSessao <= 0: o da própria sessão @IDPlanoExame; senão o da sessão com esse número
-- no mesmo ano/época/chamada/exame/prova/distrito).
DROP PROCEDURE IF EXISTS GEC_ListaDeJuris //
CREATE PROCEDURE GEC_ListaDeJuris(IN p_IDPlanoExame INT, IN p_NSessao INT)
BEGIN
    SELECT j.IDPlanoExameJuri, j.IDPlanoExame, j.NomeJuri, j.IDEntidadeRepresentante, j.EntidadeRepresentante, j.Presidente, j.Presente,
           pe.NumeroSessao, pe.LocalExame, pe.DataHoraExame
    FROM PlanoExame p0
    JOIN PlanoExame pe ON pe.Ano = p0.Ano AND pe.IDEpoca = p0.IDEpoca AND pe.IDChamada = p0.IDChamada AND pe.IDTipoExame = p0.IDTipoExame
                      AND pe.IDTipoProva = p0.IDTipoProva AND pe.IDDistrito = p0.IDDistrito
                      AND (CASE WHEN IFNULL(p_NSessao, 0) <= 0 THEN pe.IDPlanoExame = p0.IDPlanoExame ELSE pe.NumeroSessao = p_NSessao END)
    JOIN PlanosExamesInscricoesJuri j ON j.IDPlanoExame = pe.IDPlanoExame
    WHERE p0.IDPlanoExame = p_IDPlanoExame
    ORDER BY j.Presidente DESC, j.NomeJuri;
END //

DROP PROCEDURE IF EXISTS EX_GEC_ListaDeJuris //
CREATE PROCEDURE EX_GEC_ListaDeJuris(IN p_IDPlanoExame INT, IN p_NSessao INT)
BEGIN
    CALL GEC_ListaDeJuris(p_IDPlanoExame, p_NSessao);
END //

-- Comprovativo de exame de uma inscrição: as sessões, com o resultado de cada uma.
DROP PROCEDURE IF EXISTS EX_rptComprovativoExame //
CREATE PROCEDURE EX_rptComprovativoExame(IN p_IDInscricao INT)
BEGIN
    SELECT IDInscricao, RefInscricao, DataInscricao, IDEntidade, NomeEntidade, DocIdentificacao, NDocDI, NContribuinte, Morada, Localidade,
           CodigoPostal, DesignacaoPostal, IDInscricaoExames, Ano, Epoca, Chamada, TipoExame, TipoProva, Distrito, LocalExame, MoradaExame,
           DataHoraExame, Valor, ResultadoTeorico, ResultadoPratico, Estado
    FROM V_CandidatosSessoes WHERE IDInscricao = p_IDInscricao ORDER BY DataHoraExame;
END //

-- Inscrições introduzidas entre duas datas (DataInscricao), por utilizador e entidade receptora.
DROP PROCEDURE IF EXISTS GEC_SELECT_ListagemInscricoes //
CREATE PROCEDURE GEC_SELECT_ListagemInscricoes(IN p_DataInicio DATETIME, IN p_DataFim DATETIME, IN p_IDUser BIGINT, IN p_IDEntidadeRecepcao INT)
BEGIN
    SELECT i.IDInscricao, i.RefInscricaoNum AS RefInscricao, i.DataInscricao, i.IDEntidadeUtente AS IDEntidade, e.NomeEntidade, e.NDocDI,
           i.IDEntidadeRecepcao, er.NomeEntidade AS EntidadeRecepcao, i.IDUser, a.Description AS Utilizador, i.IDStatus, st.Texto AS Estado,
           (SELECT COUNT(*) FROM InscricoesItems ii WHERE ii.IDInscricao = i.IDInscricao) AS NumExames,
           (SELECT IFNULL(SUM(ii.Valor), 0) FROM InscricoesItems ii WHERE ii.IDInscricao = i.IDInscricao) AS Valor
    FROM Inscricoes i
    LEFT JOIN Entidades e ON e.IDEntidade = i.IDEntidadeUtente
    LEFT JOIN Entidades er ON er.IDEntidade = i.IDEntidadeRecepcao
    LEFT JOIN AdminAccount a ON a.IDAccount = i.IDUser
    LEFT JOIN DropDowns st ON st.TipoDados = 70 AND st.ID = i.IDStatus
    WHERE (p_DataInicio IS NULL OR i.DataInscricao >= p_DataInicio)
      AND (p_DataFim IS NULL OR i.DataInscricao < DATE(p_DataFim) + INTERVAL 1 DAY)
      AND (p_IDUser IS NULL OR i.IDUser = p_IDUser)
      AND (p_IDEntidadeRecepcao IS NULL OR p_IDEntidadeRecepcao <= 0 OR i.IDEntidadeRecepcao = p_IDEntidadeRecepcao)
    ORDER BY i.DataInscricao, i.IDInscricao;
END //

-- Totais de candidatos por concelho de residência (inscritos, aprovados, reprovados, faltas).
DROP PROCEDURE IF EXISTS GEC_SELECT_TotaisCandidatosPConcelho //
CREATE PROCEDURE GEC_SELECT_TotaisCandidatosPConcelho(IN p_IDEpoca INT, IN p_Ano INT, IN p_IDChamada INT, IN p_IDTipoProva INT, IN p_IDTipoExame INT)
BEGIN
    SELECT IDDistritoResidencia AS IDDistrito, DistritoResidencia AS Distrito, IDConcelhoResidencia AS IDConcelho, ConcelhoResidencia AS Concelho,
           COUNT(*) AS Inscritos, SUM(IDStatus = 2) AS Aprovados, SUM(IDStatus = 3) AS Reprovados, SUM(IDStatus = 4 OR Falta = 1) AS Faltas
    FROM V_CandidatosSessoes
    WHERE (p_IDEpoca IS NULL OR p_IDEpoca <= 0 OR IDEpoca = p_IDEpoca) AND (p_Ano IS NULL OR p_Ano <= 0 OR Ano = p_Ano)
      AND (p_IDChamada IS NULL OR p_IDChamada <= 0 OR IDChamada = p_IDChamada) AND (p_IDTipoProva IS NULL OR p_IDTipoProva <= 0 OR IDTipoProva = p_IDTipoProva)
      AND (p_IDTipoExame IS NULL OR p_IDTipoExame <= 0 OR IDTipoExame = p_IDTipoExame) AND IDStatusInscricao <> 4 AND IDStatus <> 5
    GROUP BY IDDistritoResidencia, DistritoResidencia, IDConcelhoResidencia, ConcelhoResidencia
    ORDER BY Distrito, Concelho;
END //

DROP PROCEDURE IF EXISTS EX_GEC_SELECT_TotaisCandidatosPConcelho //
CREATE PROCEDURE EX_GEC_SELECT_TotaisCandidatosPConcelho(IN p_IDEpoca INT, IN p_Ano INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT)
BEGIN
    CALL GEC_SELECT_TotaisCandidatosPConcelho(p_IDEpoca, p_Ano, NULL, p_IDTipoProva, p_IDTipoExame);
END //

-- Totais de candidatos por distrito do exame.
DROP PROCEDURE IF EXISTS GEC_SELECT_TotaisCandidatos //
CREATE PROCEDURE GEC_SELECT_TotaisCandidatos(IN p_IDEpoca INT, IN p_Ano INT, IN p_IDChamada INT, IN p_IDTipoProva INT, IN p_IDTipoExame INT)
BEGIN
    SELECT IDDistrito, Distrito, COUNT(*) AS Inscritos, SUM(IDStatus = 2) AS Aprovados, SUM(IDStatus = 3) AS Reprovados,
           SUM(IDStatus = 4 OR Falta = 1) AS Faltas
    FROM V_CandidatosSessoes
    WHERE (p_IDEpoca IS NULL OR p_IDEpoca <= 0 OR IDEpoca = p_IDEpoca) AND (p_Ano IS NULL OR p_Ano <= 0 OR Ano = p_Ano)
      AND (p_IDChamada IS NULL OR p_IDChamada <= 0 OR IDChamada = p_IDChamada) AND (p_IDTipoProva IS NULL OR p_IDTipoProva <= 0 OR IDTipoProva = p_IDTipoProva)
      AND (p_IDTipoExame IS NULL OR p_IDTipoExame <= 0 OR IDTipoExame = p_IDTipoExame) AND IDStatusInscricao <> 4 AND IDStatus <> 5
    GROUP BY IDDistrito, Distrito
    ORDER BY Distrito;
END //

DROP PROCEDURE IF EXISTS EX_GEC_SELECT_TotaisCandidatos //
CREATE PROCEDURE EX_GEC_SELECT_TotaisCandidatos(IN p_IDEpoca INT, IN p_Ano INT, IN p_IDChamada INT, IN p_IDTipoProva INT, IN p_IDTipoExame INT)
BEGIN
    CALL GEC_SELECT_TotaisCandidatos(p_IDEpoca, p_Ano, p_IDChamada, p_IDTipoProva, p_IDTipoExame);
END //

-- Lista para a PSP: candidatos das sessões pedidas com o resultado ('A'/'R' filtram, NULL todos) e, com
-- @MostrarEstadoCarta, o número e o estado da carta de caçador.
DROP PROCEDURE IF EXISTS GetListagemPSP //
CREATE PROCEDURE GetListagemPSP(IN p_IDDistrito INT, IN p_ResultadoTeorico VARCHAR(1), IN p_ResultadoPratico VARCHAR(1), IN p_Ano INT,
                                IN p_IDChamada INT, IN p_IDEpoca INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT,
                                IN p_MostrarEstadoCarta TINYINT(1), IN p_IDDistritoResidencia INT)
BEGIN
    SELECT v.IDEntidade, v.NomeEntidade, v.DocIdentificacao, v.NDocDI, v.NContribuinte, v.DtNascimento, v.Morada, v.Localidade, v.CodigoPostal,
           v.DesignacaoPostal, v.DistritoResidencia, v.Distrito, v.DataHoraExame, v.TipoExame, v.TipoProva, v.ResultadoTeorico, v.ResultadoPratico,
           IF(IFNULL(p_MostrarEstadoCarta, 0) = 1, c.NCarta, NULL) AS NCarta, IF(IFNULL(p_MostrarEstadoCarta, 0) = 1, ec.Descricao, NULL) AS EstadoCarta
    FROM V_CandidatosSessoes v
    LEFT JOIN CartasCacador c ON c.IDCartaCacador = (SELECT MAX(c2.IDCartaCacador) FROM CartasCacador c2 WHERE c2.IDEntidade = v.IDEntidade)
    LEFT JOIN EstadosCarta ec ON ec.IDStatus = c.IDStatus
    WHERE (p_IDDistrito IS NULL OR p_IDDistrito <= 0 OR v.IDDistrito = p_IDDistrito)
      AND (p_IDDistritoResidencia IS NULL OR p_IDDistritoResidencia <= 0 OR v.IDDistritoResidencia = p_IDDistritoResidencia)
      AND (p_ResultadoTeorico IS NULL OR v.ResultadoTeorico = p_ResultadoTeorico) AND (p_ResultadoPratico IS NULL OR v.ResultadoPratico = p_ResultadoPratico)
      AND v.Ano = p_Ano AND (p_IDChamada IS NULL OR p_IDChamada <= 0 OR v.IDChamada = p_IDChamada)
      AND (p_IDEpoca IS NULL OR p_IDEpoca <= 0 OR v.IDEpoca = p_IDEpoca) AND (p_IDTipoExame IS NULL OR p_IDTipoExame <= 0 OR v.IDTipoExame = p_IDTipoExame)
      AND (p_IDTipoProva IS NULL OR p_IDTipoProva <= 0 OR v.IDTipoProva = p_IDTipoProva) AND v.IDStatusInscricao <> 4 AND v.IDStatus <> 5
    ORDER BY v.Distrito, v.NomeEntidade;
END //

DROP PROCEDURE IF EXISTS EX_GetListagemPSP //
CREATE PROCEDURE EX_GetListagemPSP(IN p_IDDistritoResidencia INT, IN p_IDDistrito INT, IN p_ResultadoTeorico VARCHAR(1), IN p_ResultadoPratico VARCHAR(1),
                                   IN p_Ano INT, IN p_IDEpoca INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT, IN p_MostrarEstadoCarta TINYINT(1))
BEGIN
    CALL GetListagemPSP(p_IDDistrito, p_ResultadoTeorico, p_ResultadoPratico, p_Ano, NULL, p_IDEpoca, p_IDTipoExame, p_IDTipoProva,
                        p_MostrarEstadoCarta, p_IDDistritoResidencia);
END //

-- Candidatos de cada sessão de exame.
DROP PROCEDURE IF EXISTS GEC_ListagensCandidatosExames //
CREATE PROCEDURE GEC_ListagensCandidatosExames(IN p_IDDistrito INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDChamada INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT)
BEGIN
    SELECT IDPlanoExame, Distrito, NumeroSessao, LocalExame, MoradaExame, DataHoraExame, TipoExame, TipoProva, Chamada,
           IDInscricaoExames, IDEntidade, NomeEntidade, DocIdentificacao, NDocDI, NumeroConvocatoria, Estado
    FROM V_CandidatosSessoes
    WHERE (p_IDDistrito IS NULL OR p_IDDistrito <= 0 OR IDDistrito = p_IDDistrito) AND (p_Ano IS NULL OR p_Ano <= 0 OR Ano = p_Ano)
      AND (p_IDEpoca IS NULL OR p_IDEpoca <= 0 OR IDEpoca = p_IDEpoca) AND (p_IDChamada IS NULL OR p_IDChamada <= 0 OR IDChamada = p_IDChamada)
      AND (p_IDTipoExame IS NULL OR p_IDTipoExame <= 0 OR IDTipoExame = p_IDTipoExame) AND (p_IDTipoProva IS NULL OR p_IDTipoProva <= 0 OR IDTipoProva = p_IDTipoProva)
      AND IDStatusInscricao <> 4 AND IDStatus <> 5
    ORDER BY Distrito, DataHoraExame, IDPlanoExame, NomeEntidade;
END //

DROP PROCEDURE IF EXISTS EX_GEC_ListagensCandidatosExames //
CREATE PROCEDURE EX_GEC_ListagensCandidatosExames(IN p_IDDistrito INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT)
BEGIN
    CALL GEC_ListagensCandidatosExames(p_IDDistrito, p_Ano, p_IDEpoca, NULL, p_IDTipoExame, p_IDTipoProva);
END //

-- Candidatos que reprovaram ou faltaram numa chamada anterior e não estão inscritos na chamada @IDChamada
-- (2ª chamada quando não é dada) do mesmo ano, época, exame e prova.
DROP PROCEDURE IF EXISTS GEC_SELECT_EntidadesFaltam2Chamada //
CREATE PROCEDURE GEC_SELECT_EntidadesFaltam2Chamada(IN p_IDDistrito INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT, IN p_IDChamada INT)
BEGIN
    DECLARE v_Chamada INT DEFAULT IF(IFNULL(p_IDChamada, 0) <= 0, 2, p_IDChamada);
    SELECT v.IDEntidade, v.NomeEntidade, v.DocIdentificacao, v.NDocDI, v.Morada, v.Localidade, v.CodigoPostal, v.Distrito, v.Chamada,
           v.DataHoraExame, v.Estado
    FROM V_CandidatosSessoes v
    WHERE (p_IDDistrito IS NULL OR p_IDDistrito <= 0 OR v.IDDistrito = p_IDDistrito) AND v.Ano = p_Ano AND v.IDEpoca = p_IDEpoca
      AND v.IDTipoExame = p_IDTipoExame AND v.IDTipoProva = p_IDTipoProva AND v.IDChamada < v_Chamada
      AND (v.IDStatus IN (3, 4) OR v.Falta = 1) AND v.IDStatusInscricao <> 4
      AND NOT EXISTS (SELECT 1 FROM V_CandidatosSessoes w
                      WHERE w.IDEntidade = v.IDEntidade AND w.Ano = v.Ano AND w.IDEpoca = v.IDEpoca AND w.IDTipoExame = v.IDTipoExame
                        AND w.IDTipoProva = v.IDTipoProva AND w.IDChamada = v_Chamada AND w.IDStatusInscricao <> 4 AND w.IDStatus <> 5)
    ORDER BY v.Distrito, v.NomeEntidade;
END //

DROP PROCEDURE IF EXISTS EX_GEC_SELECT_EntidadesFaltam2Chamada //
CREATE PROCEDURE EX_GEC_SELECT_EntidadesFaltam2Chamada(IN p_IDDistrito INT, IN p_Ano INT, IN p_IDEpoca INT, IN p_IDTipoExame INT, IN p_IDTipoProva INT)
BEGIN
    CALL GEC_SELECT_EntidadesFaltam2Chamada(p_IDDistrito, p_Ano, p_IDEpoca, p_IDTipoExame, p_IDTipoProva, NULL);
END //

-- Marca a falta de um candidato numa sessão ainda sem resultados confirmados.
DROP PROCEDURE IF EXISTS GEC_UPDATE_AdicionarFalta //
CREATE PROCEDURE GEC_UPDATE_AdicionarFalta(IN p_IDInscricaoExames INT, IN p_IDUser INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM InscricoesItems WHERE IDInscricaoExames = p_IDInscricaoExames) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A inscrição na sessão não existe.';
    END IF;
    IF EXISTS (SELECT 1 FROM InscricoesItems WHERE IDInscricaoExames = p_IDInscricaoExames AND ResultadoConfirmado = 1) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Os resultados desta sessão já foram confirmados: a falta não pode ser marcada.';
    END IF;
    UPDATE InscricoesItems SET Falta = 1, IDStatus = 4, RespostasCertas = NULL, RespostasErradas = NULL, DataResultado = NOW()
    WHERE IDInscricaoExames = p_IDInscricaoExames;
    INSERT INTO ReferenciaAlteracoes (Tabela, IDRegisto, TipoAccao, UserID, DataAlteracao) VALUES ('InscricoesItems.Falta', p_IDInscricaoExames, 3, p_IDUser, NOW());
END //

-- Configuração de permissões de um exame (ConfigExamePermissao) com as descrições.
DROP PROCEDURE IF EXISTS GEC_SELECT_ConfigExame //
CREATE PROCEDURE GEC_SELECT_ConfigExame(IN p_IDEpoca INT, IN p_IDTipoProva INT, IN p_IDChamada INT, IN p_IDTipoExame INT)
BEGIN
    SELECT c.IDConfiguracao, c.IDEpoca, ep.Texto AS Epoca, c.IDTipoProva, tp.Descricao AS TipoProva, c.IDChamada, ch.Texto AS Chamada,
           c.IDTipoExame, te.Descricao AS TipoExame, c.CartaValida, c.TeoricaAprovado, c.PraticaAprovado, c.SabeLer
    FROM ConfigExamePermissao c
    LEFT JOIN DropDowns ep ON ep.TipoDados = 13 AND ep.ID = c.IDEpoca
    LEFT JOIN DropDowns ch ON ch.TipoDados = 14 AND ch.ID = c.IDChamada
    LEFT JOIN TiposProva tp ON tp.IDTipoProva = c.IDTipoProva
    LEFT JOIN TiposExame te ON te.IDTipoExame = c.IDTipoExame
    WHERE (p_IDEpoca IS NULL OR p_IDEpoca <= 0 OR c.IDEpoca = p_IDEpoca) AND (p_IDTipoProva IS NULL OR p_IDTipoProva <= 0 OR c.IDTipoProva = p_IDTipoProva)
      AND (p_IDChamada IS NULL OR p_IDChamada <= 0 OR c.IDChamada = p_IDChamada) AND (p_IDTipoExame IS NULL OR p_IDTipoExame <= 0 OR c.IDTipoExame = p_IDTipoExame)
    ORDER BY c.IDConfiguracao;
END //

DELIMITER ;
