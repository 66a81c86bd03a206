-- Procedimentos de requerimentos, cartas de caçador e ofícios.
USE inscricoes;
SET NAMES utf8mb4 COLLATE utf8mb4_unicode_ci;

DELIMITER //

-- ---------------------------------------------------------------------------------------------
-- Cartas de caçador: consulta
-- ---------------------------------------------------------------------------------------------

-- Cartas de uma entidade e/ou uma carta pelo id (o código só envia os ids maiores que 0).
DROP PROCEDURE IF EXISTS GetDadosCarta //
CREATE PROCEDURE GetDadosCarta(IN p_IDEntidade BIGINT, IN p_IDCartaCacador BIGINT)
BEGIN
    SELECT IDCartaCacador, IDEntidade, NCarta, NVia, DataSituacao, CAST(DataValidade AS DATETIME) AS DataValidade,
           IDStatus, DataEmissao, IDRequerimento
    FROM CartasCacador
    WHERE (p_IDEntidade IS NULL OR IDEntidade = p_IDEntidade)
      AND (p_IDCartaCacador IS NULL OR IDCartaCacador = p_IDCartaCacador)
    ORDER BY IDCartaCacador DESC;
END //

DROP PROCEDURE IF EXISTS GCC_SELECT_CartasCacadorByEntidade //
CREATE PROCEDURE GCC_SELECT_CartasCacadorByEntidade(IN p_IDEntidade BIGINT)
BEGIN
    SELECT c.IDCartaCacador, c.IDEntidade, c.NCarta, c.NVia, c.DataEmissao, CAST(c.DataValidade AS DATETIME) AS DataValidade,
           c.IDStatus, e.Descricao AS Estado, c.PorEquivalencia, c.Emitida, c.IDRequerimento
    FROM CartasCacador c LEFT JOIN EstadosCarta e ON e.IDStatus = c.IDStatus
    WHERE c.IDEntidade = p_IDEntidade
    ORDER BY c.IDCartaCacador DESC;
END //

-- Cartas da entidade; com p_Valida = 1 só as válidas (estado Válida e dentro da validade).
DROP PROCEDURE IF EXISTS USPCartaCacadorValidar //
CREATE PROCEDURE USPCartaCacadorValidar(IN p_IDEntidade BIGINT, IN p_Valida INT)
BEGIN
    SELECT c.IDCartaCacador, c.IDEntidade, c.NCarta, c.NVia, CAST(c.DataValidade AS DATETIME) AS DataValidade, c.IDStatus,
           e.Descricao AS Estado, (c.IDStatus = 1 AND c.DataValidade >= CURDATE()) AS Valida
    FROM CartasCacador c LEFT JOIN EstadosCarta e ON e.IDStatus = c.IDStatus
    WHERE c.IDEntidade = p_IDEntidade
      AND (IFNULL(p_Valida, 0) <> 1 OR (c.IDStatus = 1 AND c.DataValidade >= CURDATE()))
    ORDER BY c.IDCartaCacador DESC;
END //

-- Classes averbadas numa carta; sem carta, a lista de todas as classes.
DROP PROCEDURE IF EXISTS GCC_SELECT_EspecificacoesByCartaCacador //
CREATE PROCEDURE GCC_SELECT_EspecificacoesByCartaCacador(IN p_IDCartaCacador BIGINT)
BEGIN
    IF p_IDCartaCacador IS NULL THEN
        SELECT IDEspecificacao, Descricao FROM EspecificacoesCarta ORDER BY IDEspecificacao;
    ELSE
        SELECT ce.IDCartaCacador, ce.IDEspecificacao, e.Descricao, CAST(ce.DataAverbamento AS DATETIME) AS DataAverbamento
        FROM CartaCacadorEspecificacoes ce JOIN EspecificacoesCarta e ON e.IDEspecificacao = ce.IDEspecificacao
        WHERE ce.IDCartaCacador = p_IDCartaCacador
        ORDER BY ce.IDEspecificacao;
    END IF;
END //

-- Classes em que a entidade foi aprovada (prova prática) e que a sua carta ainda não tem.
DROP PROCEDURE IF EXISTS GetNovasEspecificacoesPorIDEntidade //
CREATE PROCEDURE GetNovasEspecificacoesPorIDEntidade(IN p_IDEntidade BIGINT)
BEGIN
    SELECT DISTINCT e.IDEspecificacao, e.Descricao
    FROM Inscricoes i
    JOIN InscricoesItems ii ON ii.IDInscricao = i.IDInscricao AND ii.IDStatus = 2
    JOIN PlanoExame pe ON pe.IDPlanoExame = ii.IDPlanoExame AND pe.IDTipoProva = 2
    JOIN EspecificacoesCarta e ON e.IDEspecificacao = pe.IDTipoExame
    WHERE i.IDEntidadeUtente = p_IDEntidade
      AND NOT EXISTS (SELECT 1 FROM CartasCacador c JOIN CartaCacadorEspecificacoes ce ON ce.IDCartaCacador = c.IDCartaCacador
                      WHERE c.IDEntidade = p_IDEntidade AND ce.IDEspecificacao = e.IDEspecificacao)
    ORDER BY e.IDEspecificacao;
END //

-- Número da carta mais recente da entidade (nenhuma linha sem carta).
DROP PROCEDURE IF EXISTS GetNumeroCartaCacador //
CREATE PROCEDURE GetNumeroCartaCacador(IN p_IDEntidade BIGINT)
BEGIN
    SELECT NCarta FROM CartasCacador
    WHERE IDEntidade = p_IDEntidade AND NCarta IS NOT NULL
    ORDER BY IDCartaCacador DESC LIMIT 1;
END //

DROP PROCEDURE IF EXISTS GEC_GetIDEntidadePorNCarta //
CREATE PROCEDURE GEC_GetIDEntidadePorNCarta(IN p_NCarta VARCHAR(20))
BEGIN
    SELECT IDEntidade FROM CartasCacador WHERE NCarta = p_NCarta ORDER BY IDCartaCacador DESC LIMIT 1;
END //

-- A carta com este número está caducada (estado Caducada ou validade passada)?
DROP PROCEDURE IF EXISTS GEC_VerifEntidadeTemCartaCaducada //
CREATE PROCEDURE GEC_VerifEntidadeTemCartaCaducada(IN p_NCarta VARCHAR(20))
BEGIN
    SELECT (IDStatus = 2 OR DataValidade < CURDATE()) AS Caducada
    FROM CartasCacador WHERE NCarta = p_NCarta ORDER BY IDCartaCacador DESC LIMIT 1;
END //

-- Validade da carta mais recente da entidade.
DROP PROCEDURE IF EXISTS GEC_GetValidadeCarta //
CREATE PROCEDURE GEC_GetValidadeCarta(IN p_IDEntidade BIGINT)
BEGIN
    SELECT CAST(DataValidade AS DATETIME) AS DataValidade FROM CartasCacador
    WHERE IDEntidade = p_IDEntidade ORDER BY IDCartaCacador DESC LIMIT 1;
END //

DROP PROCEDURE IF EXISTS GCC_GetValidadeCarta //
CREATE PROCEDURE GCC_GetValidadeCarta(IN p_IDEntidade BIGINT)
BEGIN
    SELECT c.IDCartaCacador, c.NCarta, CAST(c.DataValidade AS DATETIME) AS DataValidade, c.IDStatus, e.Descricao AS Estado,
           DATEDIFF(c.DataValidade, CURDATE()) AS DiasParaCaducar
    FROM CartasCacador c LEFT JOIN EstadosCarta e ON e.IDStatus = c.IDStatus
    WHERE c.IDEntidade = p_IDEntidade
    ORDER BY c.IDCartaCacador DESC;
END //

-- Pesquisa de cartas por titular, documento, número, estado e divisão administrativa da morada.
DROP PROCEDURE IF EXISTS PesquisaCartas //
CREATE PROCEDURE PesquisaCartas(IN p_Nome VARCHAR(200), IN p_TipoDocumentoID INT, IN p_NumDocumento VARCHAR(30),
                                IN p_NumCarta VARCHAR(20), IN p_EstadoCartaID INT, IN p_FreguesiaID INT,
                                IN p_ConcelhoID INT, IN p_DistritoID INT)
BEGIN
    SELECT c.IDCartaCacador, c.IDEntidade, en.NomeEntidade AS Nome, di.Descricao AS TipoDocumento, en.NDocDI AS NumDocumento,
           c.NCarta, c.NVia, CAST(c.DataValidade AS DATETIME) AS DataValidade, c.IDStatus, e.Descricao AS Estado,
           fr.Descricao AS Freguesia, co.Descricao AS Concelho, ds.Descricao AS Distrito
    FROM CartasCacador c
    JOIN Entidades en ON en.IDEntidade = c.IDEntidade
    LEFT JOIN DocumentosIdentificacao di ON di.IDDI = en.IDDI
    LEFT JOIN EstadosCarta e ON e.IDStatus = c.IDStatus
    LEFT JOIN DivisaoAdministrativa fr ON fr.IDDivisaoAdministrativa = en.IDDA
    LEFT JOIN DivisaoAdministrativa co ON co.IDDivisaoAdministrativa = fr.IDParent
    LEFT JOIN DivisaoAdministrativa ds ON ds.IDDivisaoAdministrativa = co.IDParent
    WHERE (NULLIF(p_Nome, '') IS NULL OR en.NomeEntidade LIKE CONCAT('%', p_Nome, '%'))
      AND (p_TipoDocumentoID IS NULL OR p_TipoDocumentoID <= 0 OR en.IDDI = p_TipoDocumentoID)
      AND (NULLIF(p_NumDocumento, '') IS NULL OR en.NDocDI = p_NumDocumento)
      AND (NULLIF(p_NumCarta, '') IS NULL OR c.NCarta = p_NumCarta)
      AND (p_EstadoCartaID IS NULL OR p_EstadoCartaID <= 0 OR c.IDStatus = p_EstadoCartaID)
      AND (p_FreguesiaID IS NULL OR p_FreguesiaID <= 0 OR fr.IDDivisaoAdministrativa = p_FreguesiaID)
      AND (p_ConcelhoID IS NULL OR p_ConcelhoID <= 0 OR co.IDDivisaoAdministrativa = p_ConcelhoID)
      AND (p_DistritoID IS NULL OR p_DistritoID <= 0 OR ds.IDDivisaoAdministrativa = p_DistritoID)
    ORDER BY en.NomeEntidade, c.IDCartaCacador DESC;
END //

-- ---------------------------------------------------------------------------------------------
-- Cartas de caçador: regras de elegibilidade (uma linha, um bool). A data é a do pedido, a do
-- requerimento dado ou a de hoje; a carta é a mais recente da entidade.
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS CartaValidaEDentroDosUltimos12MesesDeValidade //
CREATE PROCEDURE CartaValidaEDentroDosUltimos12MesesDeValidade(IN p_IDEntidade BIGINT)
BEGIN
    SELECT EXISTS (SELECT 1 FROM CartasCacador c
                   WHERE c.IDEntidade = p_IDEntidade AND c.IDStatus = 1
                     AND c.IDCartaCacador = (SELECT MAX(IDCartaCacador) FROM CartasCacador WHERE IDEntidade = p_IDEntidade)
                     AND c.DataValidade >= CURDATE()
                     AND c.DataValidade < DATE_ADD(CURDATE(), INTERVAL 12 MONTH)) AS Resultado;
END //

DROP PROCEDURE IF EXISTS ValidadeCartaExpiradaDentroDos5Anos //
CREATE PROCEDURE ValidadeCartaExpiradaDentroDos5Anos(IN p_IDEntidade BIGINT, IN p_IDRequerimento BIGINT, IN p_DataPedido DATETIME)
BEGIN
    DECLARE v_Data DATE;
    SET v_Data = DATE(COALESCE(p_DataPedido, (SELECT DataPedido FROM Requerimentos WHERE IDRequerimento = p_IDRequerimento), NOW()));
    SELECT EXISTS (SELECT 1 FROM CartasCacador c
                   WHERE c.IDCartaCacador = (SELECT MAX(IDCartaCacador) FROM CartasCacador WHERE IDEntidade = p_IDEntidade)
                     AND c.IDStatus IN (1, 2)
                     AND c.DataValidade < v_Data
                     AND v_Data <= DATE_ADD(c.DataValidade, INTERVAL 5 YEAR)) AS Resultado;
END //

DROP PROCEDURE IF EXISTS DataActualAnteriorAosUltimos12MesesDeValidadeCarta //
CREATE PROCEDURE DataActualAnteriorAosUltimos12MesesDeValidadeCarta(IN p_IDEntidade BIGINT, IN p_DataPedido DATETIME)
BEGIN
    SELECT EXISTS (SELECT 1 FROM CartasCacador c
                   WHERE c.IDCartaCacador = (SELECT MAX(IDCartaCacador) FROM CartasCacador WHERE IDEntidade = p_IDEntidade)
                     AND DATE(COALESCE(p_DataPedido, NOW())) < DATE_SUB(c.DataValidade, INTERVAL 12 MONTH)) AS Resultado;
END //

DROP PROCEDURE IF EXISTS DataActualPosteriorValidadeCartaMais5Anos //
CREATE PROCEDURE DataActualPosteriorValidadeCartaMais5Anos(IN p_IDEntidade BIGINT, IN p_DataPedido DATETIME)
BEGIN
    SELECT EXISTS (SELECT 1 FROM CartasCacador c
                   WHERE c.IDCartaCacador = (SELECT MAX(IDCartaCacador) FROM CartasCacador WHERE IDEntidade = p_IDEntidade)
                     AND DATE(COALESCE(p_DataPedido, NOW())) > DATE_ADD(c.DataValidade, INTERVAL 5 YEAR)) AS Resultado;
END //

-- A concessão da carta tem de ser pedida até 2 anos depois da aprovação na prova prática: 1 quando
-- a data já passou esse limite ou não há aprovação.
DROP PROCEDURE IF EXISTS DataActualPosteriorDataLimiteRequerimentoConcessaoCarta //
CREATE PROCEDURE DataActualPosteriorDataLimiteRequerimentoConcessaoCarta(IN p_IDEntidade BIGINT, IN p_DataPedido DATETIME)
BEGIN
    DECLARE v_Aprovacao DATETIME;
    SELECT MAX(pe.DataHoraExame) INTO v_Aprovacao
    FROM Inscricoes i
    JOIN InscricoesItems ii ON ii.IDInscricao = i.IDInscricao AND ii.IDStatus = 2
    JOIN PlanoExame pe ON pe.IDPlanoExame = ii.IDPlanoExame AND pe.IDTipoProva = 2
    WHERE i.IDEntidadeUtente = p_IDEntidade;
    SELECT (v_Aprovacao IS NULL OR COALESCE(p_DataPedido, NOW()) > DATE_ADD(v_Aprovacao, INTERVAL 2 YEAR)) AS Resultado;
END //

-- O exame aprovado ainda permite pedir a carta (o contrário da regra acima).
DROP PROCEDURE IF EXISTS GCC_CheckValidadeExameCarta //
CREATE PROCEDURE GCC_CheckValidadeExameCarta(IN p_IDEntidade BIGINT, OUT p_resultado TINYINT(1))
BEGIN
    SET p_resultado = EXISTS (SELECT 1 FROM Inscricoes i
                              JOIN InscricoesItems ii ON ii.IDInscricao = i.IDInscricao AND ii.IDStatus = 2
                              JOIN PlanoExame pe ON pe.IDPlanoExame = ii.IDPlanoExame AND pe.IDTipoProva = 2
                              WHERE i.IDEntidadeUtente = p_IDEntidade
                                AND NOW() <= DATE_ADD(pe.DataHoraExame, INTERVAL 2 YEAR));
END //

DROP PROCEDURE IF EXISTS GCC_CartaCacadorObtidaPorEquivalencia //
CREATE PROCEDURE GCC_CartaCacadorObtidaPorEquivalencia(IN p_IDEntidade BIGINT)
BEGIN
    SELECT EXISTS (SELECT 1 FROM CartasCacador WHERE IDEntidade = p_IDEntidade AND PorEquivalencia = 1
                     AND IDCartaCacador = (SELECT MAX(IDCartaCacador) FROM CartasCacador WHERE IDEntidade = p_IDEntidade)) AS Resultado;
END //

-- ---------------------------------------------------------------------------------------------
-- Cartas de caçador: estados, histórico, numeração e emissão
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS GCC_ListaEstadoDaCarta //
CREATE PROCEDURE GCC_ListaEstadoDaCarta()
BEGIN
    SELECT IDStatus, Descricao, DescricaoAbreviada FROM EstadosCarta ORDER BY IDStatus;
END //

-- Todos os estados, marcando os que estão em vigor na carta mais recente da entidade.
DROP PROCEDURE IF EXISTS GCC_ListaEstadoDaCartaPorEntidade //
CREATE PROCEDURE GCC_ListaEstadoDaCartaPorEntidade(IN p_IDEntidade BIGINT)
BEGIN
    DECLARE v_IDCarta BIGINT;
    SET v_IDCarta = (SELECT MAX(IDCartaCacador) FROM CartasCacador WHERE IDEntidade = p_IDEntidade);
    SELECT e.IDStatus, e.Descricao, e.DescricaoAbreviada, v_IDCarta AS IDCartaCacador,
           (ce.IDCartaCacadorEstado IS NOT NULL) AS Activo, ce.DataInicio, CAST(ce.DataInibicao AS DATETIME) AS DataInibicao, ce.Observacoes
    FROM EstadosCarta e
    LEFT JOIN CartaCacadorEstados ce ON ce.IDCartaCacador = v_IDCarta AND ce.IDStatus = e.IDStatus AND ce.Activo = 1
    ORDER BY e.IDStatus;
END //

-- Põe em vigor os estados da lista (ids separados por vírgulas) e termina os outros; o estado
-- principal da carta passa a ser o maior da lista e a sua inibição a maior dos estados em vigor
-- (o estado 1, Válida, não inibe).
DROP PROCEDURE IF EXISTS GCC_AlteraEstadoCarta //
CREATE PROCEDURE GCC_AlteraEstadoCarta(IN p_IDCartaCacador BIGINT, IN p_IDEstadosSTR VARCHAR(200), IN p_DataInibicao DATETIME,
                                       IN p_Observacoes TEXT, IN p_IDAccount BIGINT)
BEGIN
    DECLARE v_Lista VARCHAR(210);
    IF NOT EXISTS (SELECT 1 FROM CartasCacador WHERE IDCartaCacador = p_IDCartaCacador) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A carta de caçador não existe.';
    END IF;
    SET v_Lista = CONCAT(',', REPLACE(IFNULL(p_IDEstadosSTR, ''), ' ', ''), ',');
    IF NOT EXISTS (SELECT 1 FROM EstadosCarta WHERE INSTR(v_Lista, CONCAT(',', IDStatus, ',')) > 0) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Indique pelo menos um estado da carta.';
    END IF;

    UPDATE CartaCacadorEstados SET Activo = 0, DataFim = NOW()
    WHERE IDCartaCacador = p_IDCartaCacador AND Activo = 1 AND INSTR(v_Lista, CONCAT(',', IDStatus, ',')) = 0;
    INSERT INTO CartaCacadorEstados (IDCartaCacador, IDStatus, DataInicio, DataInibicao, Observacoes, Activo, IDAccount)
    SELECT p_IDCartaCacador, e.IDStatus, NOW(), IF(e.IDStatus = 1, NULL, p_DataInibicao), p_Observacoes, 1, p_IDAccount
    FROM EstadosCarta e
    WHERE INSTR(v_Lista, CONCAT(',', e.IDStatus, ',')) > 0
      AND NOT EXISTS (SELECT 1 FROM CartaCacadorEstados ce WHERE ce.IDCartaCacador = p_IDCartaCacador AND ce.IDStatus = e.IDStatus AND ce.Activo = 1);
    UPDATE CartasCacador
    SET IDStatus = (SELECT MAX(IDStatus) FROM EstadosCarta WHERE INSTR(v_Lista, CONCAT(',', IDStatus, ',')) > 0),
        DataSituacao = NOW(),
        DataInibicao = (SELECT MAX(DataInibicao) FROM CartaCacadorEstados WHERE IDCartaCacador = p_IDCartaCacador AND Activo = 1),
        Observacoes = IFNULL(p_Observacoes, Observacoes)
    WHERE IDCartaCacador = p_IDCartaCacador;
END //

-- Histórico das cartas da entidade: [0] cartas, [1] estados, [2] impressões.
DROP PROCEDURE IF EXISTS GCC_GetHistoricoCartasPorEntidade //
CREATE PROCEDURE GCC_GetHistoricoCartasPorEntidade(IN p_IDEntidade BIGINT, IN p_IDAccount BIGINT)
BEGIN
    SELECT c.IDCartaCacador, c.NCarta, c.NVia, c.DataEmissao, CAST(c.DataValidade AS DATETIME) AS DataValidade, c.IDStatus,
           e.Descricao AS Estado, c.IDRequerimento
    FROM CartasCacador c LEFT JOIN EstadosCarta e ON e.IDStatus = c.IDStatus
    WHERE c.IDEntidade = p_IDEntidade ORDER BY c.IDCartaCacador DESC;
    CALL GCC_SituacaoCartaHistorico(p_IDEntidade);
    SELECT i.IDImpressao, i.IDCartaCacador, i.NCarta, i.NVia, i.DataImpressao, a.Description AS Utilizador
    FROM CartaCacadorImpressoes i JOIN CartasCacador c ON c.IDCartaCacador = i.IDCartaCacador
    LEFT JOIN AdminAccount a ON a.IDAccount = i.IDAccount
    WHERE c.IDEntidade = p_IDEntidade ORDER BY i.DataImpressao DESC;
END //

DROP PROCEDURE IF EXISTS GCC_SituacaoCartaHistorico //
CREATE PROCEDURE GCC_SituacaoCartaHistorico(IN p_IDEntidade BIGINT)
BEGIN
    SELECT ce.IDCartaCacadorEstado, c.IDCartaCacador, c.NCarta, ce.IDStatus, e.Descricao AS Estado, ce.DataInicio, ce.DataFim,
           CAST(ce.DataInibicao AS DATETIME) AS DataInibicao, ce.Observacoes, ce.Activo, a.Description AS Utilizador
    FROM CartaCacadorEstados ce
    JOIN CartasCacador c ON c.IDCartaCacador = ce.IDCartaCacador
    JOIN EstadosCarta e ON e.IDStatus = ce.IDStatus
    LEFT JOIN AdminAccount a ON a.IDAccount = ce.IDAccount
    WHERE c.IDEntidade = p_IDEntidade
    ORDER BY ce.DataInicio DESC, ce.IDCartaCacadorEstado DESC;
END //

-- Distritos da numeração das cartas (todos quando o código não é dado ou é 0 ou menos).
DROP PROCEDURE IF EXISTS GCC_GetDistritos //
CREATE PROCEDURE GCC_GetDistritos(IN p_CodDistrito SMALLINT)
BEGIN
    SELECT CodDistrito, Distrito, Prefixo, NumeracaoCarta
    FROM CartaNumeracaoDistrito
    WHERE p_CodDistrito IS NULL OR p_CodDistrito <= 0 OR CodDistrito = p_CodDistrito
    ORDER BY Distrito;
END //

-- Acerta o último número de carta atribuído no distrito (não abaixo de um número já dado); 1 quando mudou.
DROP PROCEDURE IF EXISTS `GEC_ActualizaCartaNumeraçao` //
CREATE PROCEDURE `GEC_ActualizaCartaNumeraçao`(IN p_Cod_Distrito SMALLINT, IN p_NumeracaoCarta VARCHAR(20))
BEGIN
    UPDATE CartaNumeracaoDistrito d
    SET d.NumeracaoCarta = CAST(p_NumeracaoCarta AS UNSIGNED)
    WHERE d.CodDistrito = p_Cod_Distrito AND p_NumeracaoCarta REGEXP '^[0-9]+$'
      AND CAST(p_NumeracaoCarta AS UNSIGNED) >= IFNULL((SELECT MAX(CAST(SUBSTRING(c.NCarta, CHAR_LENGTH(p_Cod_Distrito) + 1) AS UNSIGNED))
                                                        FROM CartasCacador c WHERE c.CodDistrito = p_Cod_Distrito AND c.NCarta IS NOT NULL), 0);
    SELECT ROW_COUNT() > 0 AS Resultado;
END //

-- Cartas (de requerimentos deferidos) que ainda não foram emitidas, com os filtros dados.
DROP PROCEDURE IF EXISTS GetListaCartasPorEmitir //
CREATE PROCEDURE GetListaCartasPorEmitir(IN p_NumTicket INT, IN p_Ncarta INT, IN p_DataInicio DATETIME, IN p_DataFim DATETIME,
                                         IN p_IDDI INT, IN p_NumDoc VARCHAR(30), IN p_NomeEntidade VARCHAR(200))
BEGIN
    DECLARE v_NCarta VARCHAR(20) DEFAULT p_Ncarta;
    DECLARE v_NumTicket VARCHAR(30) DEFAULT p_NumTicket;
    SELECT c.IDCartaCacador, c.IDEntidade, en.NomeEntidade, en.IDDI, en.NDocDI AS NumDoc, c.NCarta, c.NVia,
           CAST(c.DataValidade AS DATETIME) AS DataValidade, c.IDRequerimento, r.NumRequerimento, r.DataPedido
    FROM CartasCacador c
    JOIN Entidades en ON en.IDEntidade = c.IDEntidade
    LEFT JOIN Requerimentos r ON r.IDRequerimento = c.IDRequerimento
    WHERE c.Emitida = 0
      AND (p_NumTicket IS NULL OR EXISTS (SELECT 1 FROM WFPedido w WHERE w.IDTipoEntidade = 2 AND w.IDEntidade = c.IDRequerimento
                                             AND (w.IDPedido = p_NumTicket OR w.NumTicket = v_NumTicket)))
      AND (p_Ncarta IS NULL OR c.NCarta = v_NCarta)
      AND (p_DataInicio IS NULL OR r.DataPedido >= p_DataInicio)
      AND (p_DataFim IS NULL OR r.DataPedido < DATE_ADD(DATE(p_DataFim), INTERVAL 1 DAY))
      AND (p_IDDI IS NULL OR p_IDDI <= 0 OR en.IDDI = p_IDDI)
      AND (NULLIF(p_NumDoc, '') IS NULL OR en.NDocDI = p_NumDoc)
      AND (NULLIF(p_NomeEntidade, '') IS NULL OR en.NomeEntidade LIKE CONCAT('%', p_NomeEntidade, '%'))
    ORDER BY r.DataPedido, c.IDCartaCacador;
END //

-- Emite (imprime) a carta: dá-lhe o número seguinte do distrito se ainda não o tem, marca-a
-- emitida e regista a impressão.
DROP PROCEDURE IF EXISTS EmissaoDeCarta //
CREATE PROCEDURE EmissaoDeCarta(IN p_IDCarta BIGINT)
BEGIN
    DECLARE v_Cod SMALLINT;
    DECLARE v_Num INT;
    IF NOT EXISTS (SELECT 1 FROM CartasCacador WHERE IDCartaCacador = p_IDCarta) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A carta de caçador não existe.';
    END IF;
    IF (SELECT NCarta FROM CartasCacador WHERE IDCartaCacador = p_IDCarta) IS NULL THEN
        SET v_Cod = (SELECT IFNULL(c.CodDistrito, (SELECT MIN(CodDistrito) FROM CartaNumeracaoDistrito))
                     FROM CartasCacador c WHERE c.IDCartaCacador = p_IDCarta);
        UPDATE CartaNumeracaoDistrito SET NumeracaoCarta = NumeracaoCarta + 1 WHERE CodDistrito = v_Cod;
        SET v_Num = (SELECT NumeracaoCarta FROM CartaNumeracaoDistrito WHERE CodDistrito = v_Cod);
        UPDATE CartasCacador SET NCarta = CONCAT(v_Cod, LPAD(v_Num, 5, '0')), CodDistrito = v_Cod WHERE IDCartaCacador = p_IDCarta;
    END IF;
    UPDATE CartasCacador SET Emitida = 1, DataEmissao = NOW() WHERE IDCartaCacador = p_IDCarta;
    INSERT INTO CartaCacadorImpressoes (IDCartaCacador, NCarta, NVia, DataImpressao)
    SELECT IDCartaCacador, NCarta, NVia, NOW() FROM CartasCacador WHERE IDCartaCacador = p_IDCarta;
END //

-- Entidades com cartas impressas.
DROP PROCEDURE IF EXISTS GetEntidadesHistoricoImpressaoCartas //
CREATE PROCEDURE GetEntidadesHistoricoImpressaoCartas(IN p_NomeEntidade VARCHAR(200), IN p_Ncarta VARCHAR(20), IN p_TipoDoc INT, IN p_NumDoc VARCHAR(30))
BEGIN
    SELECT en.IDEntidade, en.NomeEntidade, en.IDDI, en.NDocDI AS NumDoc, c.NCarta, COUNT(*) AS NumImpressoes, MAX(i.DataImpressao) AS UltimaImpressao
    FROM CartaCacadorImpressoes i
    JOIN CartasCacador c ON c.IDCartaCacador = i.IDCartaCacador
    JOIN Entidades en ON en.IDEntidade = c.IDEntidade
    WHERE (NULLIF(p_NomeEntidade, '') IS NULL OR en.NomeEntidade LIKE CONCAT('%', p_NomeEntidade, '%'))
      AND (NULLIF(p_Ncarta, '') IS NULL OR c.NCarta = p_Ncarta)
      AND (p_TipoDoc IS NULL OR p_TipoDoc <= 0 OR en.IDDI = p_TipoDoc)
      AND (NULLIF(p_NumDoc, '') IS NULL OR en.NDocDI = p_NumDoc)
    GROUP BY en.IDEntidade, en.NomeEntidade, en.IDDI, en.NDocDI, c.NCarta
    ORDER BY en.NomeEntidade;
END //

DROP PROCEDURE IF EXISTS GetHistoricoImpressaoCartasByNCarta //
CREATE PROCEDURE GetHistoricoImpressaoCartasByNCarta(IN p_Ncarta INT)
BEGIN
    DECLARE v_NCarta VARCHAR(20) DEFAULT p_Ncarta;
    SELECT i.IDImpressao AS ID, i.IDCartaCacador, i.NCarta, i.NVia, i.DataImpressao, a.Description AS Utilizador
    FROM CartaCacadorImpressoes i LEFT JOIN AdminAccount a ON a.IDAccount = i.IDAccount
    WHERE i.NCarta = v_NCarta
    ORDER BY i.DataImpressao DESC;
END //

DROP PROCEDURE IF EXISTS GetDetalheHistoricoImpressaoCartas //
CREATE PROCEDURE GetDetalheHistoricoImpressaoCartas(IN p_ID INT)
BEGIN
    SELECT i.IDImpressao AS ID, i.NCarta, i.NVia, i.DataImpressao, c.IDCartaCacador, c.IDEntidade, en.NomeEntidade,
           CAST(c.DataValidade AS DATETIME) AS DataValidade, e.Descricao AS Estado, a.Description AS Utilizador
    FROM CartaCacadorImpressoes i
    JOIN CartasCacador c ON c.IDCartaCacador = i.IDCartaCacador
    JOIN Entidades en ON en.IDEntidade = c.IDEntidade
    LEFT JOIN EstadosCarta e ON e.IDStatus = c.IDStatus
    LEFT JOIN AdminAccount a ON a.IDAccount = i.IDAccount
    WHERE i.IDImpressao = p_ID;
END //

-- ---------------------------------------------------------------------------------------------
-- Requerimentos: motivos, taxas e documentos pedidos
-- ---------------------------------------------------------------------------------------------

-- Motivos que a entidade pode pedir: sem carta válida, os de 1ª carta; com carta, os de carta e,
-- nos últimos 12 meses da validade ou até 5 anos depois de caducar, a renovação.
DROP PROCEDURE IF EXISTS GetMotivoRequerimento //
CREATE PROCEDURE GetMotivoRequerimento(IN p_IDEntidade BIGINT)
BEGIN
    DECLARE v_Validade DATE;
    DECLARE v_Status INT;
    SELECT DataValidade, IDStatus INTO v_Validade, v_Status FROM CartasCacador
    WHERE IDEntidade = p_IDEntidade ORDER BY IDCartaCacador DESC LIMIT 1;

    SELECT t.IDTipoRequerimento, t.Descricao, t.IDProduto
    FROM TiposRequerimento t
    WHERE t.Activo = 1
      AND CASE t.Condicao
            WHEN 'SEMCARTA' THEN v_Validade IS NULL OR v_Status IN (3, 4) OR CURDATE() > DATE_ADD(v_Validade, INTERVAL 5 YEAR)
            WHEN 'COMCARTA' THEN v_Status = 1 AND v_Validade >= CURDATE()
            WHEN 'RENOVACAO' THEN v_Status IN (1, 2) AND CURDATE() >= DATE_SUB(v_Validade, INTERVAL 12 MONTH)
                                  AND CURDATE() <= DATE_ADD(v_Validade, INTERVAL 5 YEAR)
            ELSE 0 END
    ORDER BY t.IDTipoRequerimento;
END //

-- [0] motivos da entidade (Text, Value, IdProduto), [1] as suas justificações, [2] EntregaCarta:
-- a entidade tem uma carta emitida (que terá de entregar).
DROP PROCEDURE IF EXISTS sph_SELECT_MotivosRequerimentoEntidade //
CREATE PROCEDURE sph_SELECT_MotivosRequerimentoEntidade(IN p_IdEntidade BIGINT, IN p_IdAplicacao BIGINT, IN p_IdUtilizador BIGINT)
BEGIN
    DECLARE v_Validade DATE;
    DECLARE v_Status INT;
    SELECT DataValidade, IDStatus INTO v_Validade, v_Status FROM CartasCacador
    WHERE IDEntidade = p_IdEntidade ORDER BY IDCartaCacador DESC LIMIT 1;

    DROP TEMPORARY TABLE IF EXISTS tmp_Motivos08;
    CREATE TEMPORARY TABLE tmp_Motivos08 AS
    SELECT t.IDTipoRequerimento, t.Descricao, t.IDProduto
    FROM TiposRequerimento t
    WHERE t.Activo = 1
      AND CASE t.Condicao
            WHEN 'SEMCARTA' THEN v_Validade IS NULL OR v_Status IN (3, 4) OR CURDATE() > DATE_ADD(v_Validade, INTERVAL 5 YEAR)
            WHEN 'COMCARTA' THEN v_Status = 1 AND v_Validade >= CURDATE()
            WHEN 'RENOVACAO' THEN v_Status IN (1, 2) AND CURDATE() >= DATE_SUB(v_Validade, INTERVAL 12 MONTH)
                                  AND CURDATE() <= DATE_ADD(v_Validade, INTERVAL 5 YEAR)
            ELSE 0 END;

    SELECT Descricao AS Text, CAST(IDTipoRequerimento AS CHAR) AS Value, IDProduto AS IdProduto
    FROM tmp_Motivos08 ORDER BY IDTipoRequerimento;
    SELECT m.Descricao AS Motivo, j.Justificacao
    FROM tmp_Motivos08 m JOIN TiposRequerimentoJustificacoes j ON j.IDTipoRequerimento = m.IDTipoRequerimento
    ORDER BY m.IDTipoRequerimento, j.Ordem;
    SELECT EXISTS (SELECT 1 FROM CartasCacador WHERE IDEntidade = p_IdEntidade AND Emitida = 1 AND Entregue = 0
                     AND IDStatus IN (1, 2, 3)) AS EntregaCarta;
    DROP TEMPORARY TABLE tmp_Motivos08;
END //

-- Taxa de um produto na data: a do sub-motivo da 2ª via ou da renovação quando existe, senão a geral.
DROP PROCEDURE IF EXISTS sph_SELECT_ValorTaxaLicenca //
CREATE PROCEDURE sph_SELECT_ValorTaxaLicenca(IN p_IDProduto INT, IN p_IDEntidade BIGINT, IN p_Data DATETIME,
                                             IN p_rb2Via VARCHAR(20), IN p_rbRenovacao VARCHAR(20))
BEGIN
    SELECT t.Valor
    FROM TaxasLicenca t
    WHERE t.IDProduto = p_IDProduto
      AND t.DataInicio <= DATE(IFNULL(p_Data, NOW())) AND (t.DataFim IS NULL OR t.DataFim >= DATE(IFNULL(p_Data, NOW())))
      AND t.SubMotivo IN ('', IFNULL(p_rb2Via, ''), IFNULL(p_rbRenovacao, ''))
    ORDER BY (t.SubMotivo <> '') DESC, t.DataInicio DESC
    LIMIT 1;
END //

-- Documentos pedidos para o motivo e sub-motivo: [0] obrigatórios, [1] facultativos.
DROP PROCEDURE IF EXISTS GCC_GetTiposDocumentoPorMotivoRequerimento //
CREATE PROCEDURE GCC_GetTiposDocumentoPorMotivoRequerimento(IN p_IDTipoRequerimento INT, IN p_IDEntidade BIGINT,
                                                            IN p_rb2Via VARCHAR(20), IN p_rbRenovacao VARCHAR(20))
BEGIN
    SELECT d.IDTipoDocumento AS IdTipoDocumento, d.Nome, td.Obrigatorio, d.PedeData
    FROM TiposRequerimentoDocumentos td JOIN TiposDocumentoRequerimento d ON d.IDTipoDocumento = td.IDTipoDocumento
    WHERE td.IDTipoRequerimento = p_IDTipoRequerimento AND td.Obrigatorio = 1
      AND td.SubMotivo IN ('', IFNULL(p_rb2Via, ''), IFNULL(p_rbRenovacao, ''))
    ORDER BY d.IDTipoDocumento;
    SELECT d.IDTipoDocumento AS IdTipoDocumento, d.Nome, td.Obrigatorio, d.PedeData
    FROM TiposRequerimentoDocumentos td JOIN TiposDocumentoRequerimento d ON d.IDTipoDocumento = td.IDTipoDocumento
    WHERE td.IDTipoRequerimento = p_IDTipoRequerimento AND td.Obrigatorio = 0
      AND td.SubMotivo IN ('', IFNULL(p_rb2Via, ''), IFNULL(p_rbRenovacao, ''))
    ORDER BY d.IDTipoDocumento;
END //

-- ---------------------------------------------------------------------------------------------
-- Requerimentos: gravação
-- ---------------------------------------------------------------------------------------------

-- Grava o requerimento (XML de ModelRequerimento), os seus documentos (XML de
-- ListDocumentosRequerimento) e a alteração de dados da entidade pedida; devolve o id novo.
DROP PROCEDURE IF EXISTS sph_INSERT_Requerimento_Complete //
CREATE PROCEDURE sph_INSERT_Requerimento_Complete(IN p_XML LONGTEXT, IN p_XmlFiles LONGTEXT, IN p_XmlChangeEntidade LONGTEXT,
                                                  IN p_IdUser BIGINT, OUT p_RETURN_VALUE INT)
BEGIN
    DECLARE v_ID BIGINT;
    DECLARE v_IDEntidade BIGINT;
    DECLARE v_IDTipo INT;
    DECLARE v_Data VARCHAR(40);
    DECLARE v_N INT;
    DECLARE v_I INT DEFAULT 1;
    DECLARE v_DataDoc VARCHAR(40);
    DECLARE v_rv INT;
    DECLARE EXIT HANDLER FOR SQLEXCEPTION BEGIN ROLLBACK; RESIGNAL; END;

    SET v_IDEntidade = NULLIF(ExtractValue(p_XML, '/Requerimento/IdEntidade'), '');
    SET v_IDTipo = NULLIF(ExtractValue(p_XML, '/Requerimento/IdTipoRequerimento'), '');
    IF v_IDEntidade IS NULL OR NOT EXISTS (SELECT 1 FROM Entidades WHERE IDEntidade = v_IDEntidade) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A entidade do requerimento não existe.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM TiposRequerimento WHERE IDTipoRequerimento = v_IDTipo) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O motivo do requerimento não existe.';
    END IF;
    SET v_Data = NULLIF(ExtractValue(p_XML, '/Requerimento/DataPedido'), '');

    START TRANSACTION;
    INSERT INTO Requerimentos (IDApplication, IDEntidade, IDTipoRequerimento, IDProduto, ValorTaxa, ValorCartao, ValorLiquidar,
                               ValorTaxaCamara, ValorCartaoCamara, IdMetodoPagamento, Liquidado, PagamentoJaContabilizado,
                               IdFilialCamara, DataPedido, Observacoes, TemEntregarCarta, EntregouCarta, Status,
                               IDStatus, IDPasso, XmlChangeEntidade, IDAccount, DataRegisto)
    VALUES (NULLIF(ExtractValue(p_XML, '/Requerimento/IdApplication'), ''), v_IDEntidade, v_IDTipo,
            NULLIF(ExtractValue(p_XML, '/Requerimento/IdProduto'), ''),
            IFNULL(NULLIF(ExtractValue(p_XML, '/Requerimento/ValorTaxa'), ''), 0),
            IFNULL(NULLIF(ExtractValue(p_XML, '/Requerimento/ValorCartao'), ''), 0),
            IFNULL(NULLIF(ExtractValue(p_XML, '/Requerimento/ValorLiquidar'), ''), 0),
            IFNULL(NULLIF(ExtractValue(p_XML, '/Requerimento/ValorTaxaCamara'), ''), 0),
            IFNULL(NULLIF(ExtractValue(p_XML, '/Requerimento/ValorCartaoCamara'), ''), 0),
            NULLIF(ExtractValue(p_XML, '/Requerimento/IdMetodoPagamento'), ''),
            ExtractValue(p_XML, '/Requerimento/Liquidado') = 'true',
            ExtractValue(p_XML, '/Requerimento/PagamentoJaContabilizado') = 'true',
            NULLIF(ExtractValue(p_XML, '/Requerimento/IdFilialCamara'), ''),
            IF(v_Data IS NULL, NOW(), IF(v_Data REGEXP '^[0-9]{4}-', CAST(REPLACE(v_Data, 'T', ' ') AS DATETIME),
                                         STR_TO_DATE(REPLACE(LEFT(v_Data, 10), '/', '-'), '%d-%m-%Y'))),
            NULLIF(ExtractValue(p_XML, '/Requerimento/Observacoes'), ''),
            ExtractValue(p_XML, '/Requerimento/TemEntregarCarta') = 'true',
            ExtractValue(p_XML, '/Requerimento/EntregouCarta') = 'true',
            ExtractValue(p_XML, '/Requerimento/Status') = 'true',
            1, 1, NULLIF(p_XmlChangeEntidade, ''), p_IdUser, NOW());
    SET v_ID = LAST_INSERT_ID();
    UPDATE Requerimentos SET NumRequerimento = CONCAT(YEAR(NOW()), '/', LPAD(v_ID, 6, '0')) WHERE IDRequerimento = v_ID;

    SET v_N = IFNULL(ExtractValue(p_XmlFiles, 'count(/Files/File)'), 0);
    WHILE v_I <= v_N DO
        SET v_DataDoc = NULLIF(ExtractValue(p_XmlFiles, '/Files/File[$v_I]/DataEmissao'), '');
        INSERT INTO RequerimentoDocumentos (IDRequerimento, IDTipoDocumento, Nome, Ficheiro, NBytes, Obrigatorio, DataEmissao,
                                           FileExtension, IDAccount, DataRegisto)
        VALUES (v_ID, ExtractValue(p_XmlFiles, '/Files/File[$v_I]/IdTipoDocumento'),
                ExtractValue(p_XmlFiles, '/Files/File[$v_I]/Nome'),
                FROM_BASE64(ExtractValue(p_XmlFiles, '/Files/File[$v_I]/Ficheiro')),
                IFNULL(NULLIF(ExtractValue(p_XmlFiles, '/Files/File[$v_I]/NBytes'), ''), 0),
                ExtractValue(p_XmlFiles, '/Files/File[$v_I]/Obrigatorio') = 'true',
                IF(v_DataDoc IS NULL, NULL, IF(v_DataDoc REGEXP '^[0-9]{4}-', CAST(LEFT(v_DataDoc, 10) AS DATE),
                                               STR_TO_DATE(REPLACE(LEFT(v_DataDoc, 10), '/', '-'), '%d-%m-%Y'))),
                NULLIF(ExtractValue(p_XmlFiles, '/Files/File[$v_I]/FileExtension'), ''), p_IdUser, NOW());
        SET v_I = v_I + 1;
    END WHILE;

    INSERT INTO RequerimentoHistorico (IDRequerimento, Data, IDStatus, IDPasso, Descricao, IDAccount)
    VALUES (v_ID, NOW(), 1, 1, CONCAT('Requerimento submetido com ', v_N, ' documento(s).'), p_IdUser);
    -- A alteração de dados da entidade fica registada com o requerimento (EntidadesAlteracaoDados).
    IF NULLIF(p_XmlChangeEntidade, '') IS NOT NULL THEN
        CALL sph_UPSERT_DadosEntidade(p_XmlChangeEntidade, v_ID, p_IdUser, v_rv);
    END IF;
    COMMIT;
    SET p_RETURN_VALUE = v_ID;
END //

-- Gravação (inserção com p_IDRequerimento 0 ou NULL, senão actualização) com as marcas dos documentos entregues.
DROP PROCEDURE IF EXISTS GCC_Requerimento_Save2 //
CREATE PROCEDURE GCC_Requerimento_Save2(IN p_IDRequerimento BIGINT, IN p_IdEntidade BIGINT, IN p_IDTipoPedido BIGINT, IN p_DataPedido DATETIME,
                                        IN p_IDAccount BIGINT, IN p_DocMedico TINYINT(1), IN p_RegistoCriminal TINYINT(1),
                                        IN p_Fotos TINYINT(1), IN p_DocIdentificacao TINYINT(1), IN p_AutorizacaoTutor TINYINT(1),
                                        IN p_XMLEspecificacoes TEXT, IN p_XMLDocsGesDoc TEXT, IN p_Pago TINYINT(1), IN p_Incompleto TINYINT(1))
BEGIN
    DECLARE v_ID BIGINT;
    IF NOT EXISTS (SELECT 1 FROM TiposRequerimento WHERE IDTipoRequerimento = p_IDTipoPedido) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O motivo do requerimento não existe.';
    END IF;
    IF IFNULL(p_IDRequerimento, 0) <= 0 THEN
        INSERT INTO Requerimentos (IDEntidade, IDTipoRequerimento, IDProduto, DataPedido, IDAccount, DocMedico, RegistoCriminal, Fotos,
                                   DocIdentificacao, AutorizacaoTutor, XMLEspecificacoes, XMLDocsGesDoc, Liquidado, Incompleto, DataRegisto)
        SELECT p_IdEntidade, p_IDTipoPedido, IDProduto, IFNULL(p_DataPedido, NOW()), p_IDAccount, IFNULL(p_DocMedico, 0),
               IFNULL(p_RegistoCriminal, 0), IFNULL(p_Fotos, 0), IFNULL(p_DocIdentificacao, 0), IFNULL(p_AutorizacaoTutor, 0),
               p_XMLEspecificacoes, p_XMLDocsGesDoc, IFNULL(p_Pago, 0), IFNULL(p_Incompleto, 0), NOW()
        FROM TiposRequerimento WHERE IDTipoRequerimento = p_IDTipoPedido;
        SET v_ID = LAST_INSERT_ID();
        UPDATE Requerimentos SET NumRequerimento = CONCAT(YEAR(NOW()), '/', LPAD(v_ID, 6, '0')) WHERE IDRequerimento = v_ID;
    ELSE
        SET v_ID = p_IDRequerimento;
        UPDATE Requerimentos
        SET IDEntidade = p_IdEntidade, IDTipoRequerimento = p_IDTipoPedido, DataPedido = IFNULL(p_DataPedido, DataPedido),
            DocMedico = IFNULL(p_DocMedico, 0), RegistoCriminal = IFNULL(p_RegistoCriminal, 0), Fotos = IFNULL(p_Fotos, 0),
            DocIdentificacao = IFNULL(p_DocIdentificacao, 0), AutorizacaoTutor = IFNULL(p_AutorizacaoTutor, 0),
            XMLEspecificacoes = p_XMLEspecificacoes, XMLDocsGesDoc = p_XMLDocsGesDoc, Liquidado = IFNULL(p_Pago, 0),
            Incompleto = IFNULL(p_Incompleto, 0), DataAlteracao = NOW()
        WHERE IDRequerimento = v_ID;
    END IF;
    INSERT INTO RequerimentoHistorico (IDRequerimento, Data, IDStatus, IDPasso, Descricao, IDAccount)
    SELECT IDRequerimento, NOW(), IDStatus, IDPasso, IF(Incompleto = 1, 'Requerimento gravado (incompleto).', 'Requerimento gravado.'), p_IDAccount
    FROM Requerimentos WHERE IDRequerimento = v_ID;
END //

-- Novo requerimento de carta a partir de um requerimento expirado: copia os dados, a alteração de
-- dados da entidade e os documentos; devolve o id novo (p_dbError = 1 se o expirado não existe).
DROP PROCEDURE IF EXISTS EX_NovoRequerimentoCarta //
CREATE PROCEDURE EX_NovoRequerimentoCarta(IN p_IDRequerimentoExpirado INT, IN p_IDAccount BIGINT, OUT p_dbError TINYINT(1), OUT p_RETURN_VALUE INT)
BEGIN
    DECLARE v_ID BIGINT;
    SET p_dbError = 0;
    IF NOT EXISTS (SELECT 1 FROM Requerimentos WHERE IDRequerimento = p_IDRequerimentoExpirado) THEN
        SET p_dbError = 1;
        SET p_RETURN_VALUE = 0;
    ELSE
        INSERT INTO Requerimentos (IDApplication, IDEntidade, IDTipoRequerimento, IDProduto, ValorTaxa, ValorCartao, ValorLiquidar,
                                   ValorTaxaCamara, ValorCartaoCamara, IdMetodoPagamento, IdFilialCamara, DataPedido, Observacoes,
                                   TemEntregarCarta, XmlChangeEntidade, IDRequerimentoOrigem, IDAccount, DataRegisto)
        SELECT IDApplication, IDEntidade, IDTipoRequerimento, IDProduto, ValorTaxa, ValorCartao, ValorLiquidar,
               ValorTaxaCamara, ValorCartaoCamara, IdMetodoPagamento, IdFilialCamara, NOW(), Observacoes,
               TemEntregarCarta, XmlChangeEntidade, IDRequerimento, p_IDAccount, NOW()
        FROM Requerimentos WHERE IDRequerimento = p_IDRequerimentoExpirado;
        SET v_ID = LAST_INSERT_ID();
        UPDATE Requerimentos SET NumRequerimento = CONCAT(YEAR(NOW()), '/', LPAD(v_ID, 6, '0')) WHERE IDRequerimento = v_ID;
        INSERT INTO RequerimentoDocumentos (IDRequerimento, IDTipoDocumento, Nome, Ficheiro, NBytes, Obrigatorio, DataEmissao,
                                           FileExtension, Validado, Versao, IDAccount, DataRegisto)
        SELECT v_ID, IDTipoDocumento, Nome, Ficheiro, NBytes, Obrigatorio, DataEmissao, FileExtension, Validado, Versao, p_IDAccount, NOW()
        FROM RequerimentoDocumentos WHERE IDRequerimento = p_IDRequerimentoExpirado;
        INSERT INTO RequerimentoHistorico (IDRequerimento, Data, IDStatus, IDPasso, Descricao, IDAccount)
        VALUES (v_ID, NOW(), 1, 1, CONCAT('Novo requerimento a partir do requerimento expirado ', p_IDRequerimentoExpirado, '.'), p_IDAccount);
        SET p_RETURN_VALUE = v_ID;
    END IF;
END //

-- ---------------------------------------------------------------------------------------------
-- Requerimentos: consulta
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS GCC_Requerimento_GetObservacoes //
CREATE PROCEDURE GCC_Requerimento_GetObservacoes(IN p_IDRequerimento BIGINT)
BEGIN
    SELECT Observacoes FROM Requerimentos WHERE IDRequerimento = p_IDRequerimento;
END //

-- Dados do requerimento para o relatório Requerimento.rpt (impresso pela conta p_IDAccount).
DROP PROCEDURE IF EXISTS RPT_Requerimento //
CREATE PROCEDURE RPT_Requerimento(IN p_IDRequerimento BIGINT, IN p_IDAccount BIGINT)
BEGIN
    SELECT r.IDRequerimento, r.NumRequerimento, r.DataPedido, t.Descricao AS Motivo, en.NomeEntidade AS Nome,
           di.Descricao AS TipoDocumento, en.NDocDI AS NumDocumento, en.NContribuinte, en.MoradaP AS Morada, en.LocalidadeP AS Localidade,
           en.Email, c.NCarta, r.ValorTaxa, r.ValorCartao, r.ValorLiquidar, r.Observacoes, s.Texto AS Situacao,
           (SELECT COUNT(*) FROM RequerimentoDocumentos d WHERE d.IDRequerimento = r.IDRequerimento) AS NumDocumentos,
           a.Description AS ImpressoPor, NOW() AS DataImpressao
    FROM Requerimentos r
    JOIN TiposRequerimento t ON t.IDTipoRequerimento = r.IDTipoRequerimento
    JOIN Entidades en ON en.IDEntidade = r.IDEntidade
    LEFT JOIN DocumentosIdentificacao di ON di.IDDI = en.IDDI
    LEFT JOIN DropDowns s ON s.TipoDados = 26 AND s.ID = r.IDStatus
    LEFT JOIN CartasCacador c ON c.IDCartaCacador = (SELECT MAX(IDCartaCacador) FROM CartasCacador WHERE IDEntidade = r.IDEntidade)
    LEFT JOIN AdminAccount a ON a.IDAccount = p_IDAccount
    WHERE r.IDRequerimento = p_IDRequerimento;
END //

-- [0] o requerimento, [1] os seus documentos (sem o ficheiro).
DROP PROCEDURE IF EXISTS sph_SELECT_RequerimentoDocumentos //
CREATE PROCEDURE sph_SELECT_RequerimentoDocumentos(IN p_IdRequerimento BIGINT)
BEGIN
    SELECT r.IDRequerimento, r.NumRequerimento, r.IDEntidade, r.IDTipoRequerimento, t.Descricao AS Motivo, r.DataPedido, r.IDStatus, r.Status
    FROM Requerimentos r JOIN TiposRequerimento t ON t.IDTipoRequerimento = r.IDTipoRequerimento
    WHERE r.IDRequerimento = p_IdRequerimento;
    SELECT d.IDDocumento AS IdDocumento, d.IDTipoDocumento AS IdTipoDocumento, tp.Nome AS TipoDocumento, d.Nome, d.NBytes, d.Obrigatorio,
           CAST(d.DataEmissao AS DATETIME) AS DataEmissao, d.FileExtension, d.Validado, d.Versao, d.DataRegisto
    FROM RequerimentoDocumentos d LEFT JOIN TiposDocumentoRequerimento tp ON tp.IDTipoDocumento = d.IDTipoDocumento
    WHERE d.IDRequerimento = p_IdRequerimento
    ORDER BY d.IDTipoDocumento, d.IDDocumento;
END //

-- [0] requerimento e entidade, [1] documentos, [2] histórico.
DROP PROCEDURE IF EXISTS GCC_GetDadosRequerimento //
CREATE PROCEDURE GCC_GetDadosRequerimento(IN p_IDRequerimento INT)
BEGIN
    SELECT r.*, t.Descricao AS Motivo, en.NomeEntidade, en.IDDI, en.NDocDI, en.NContribuinte, s.Texto AS Situacao, p.Texto AS Passo
    FROM Requerimentos r
    JOIN TiposRequerimento t ON t.IDTipoRequerimento = r.IDTipoRequerimento
    JOIN Entidades en ON en.IDEntidade = r.IDEntidade
    LEFT JOIN DropDowns s ON s.TipoDados = 26 AND s.ID = r.IDStatus
    LEFT JOIN DropDowns p ON p.TipoDados = 72 AND p.ID = r.IDPasso
    WHERE r.IDRequerimento = p_IDRequerimento;
    SELECT d.IDDocumento, d.IDTipoDocumento, tp.Nome AS TipoDocumento, d.Nome, d.NBytes, d.Obrigatorio,
           CAST(d.DataEmissao AS DATETIME) AS DataEmissao, d.FileExtension, d.Validado, d.Versao
    FROM RequerimentoDocumentos d LEFT JOIN TiposDocumentoRequerimento tp ON tp.IDTipoDocumento = d.IDTipoDocumento
    WHERE d.IDRequerimento = p_IDRequerimento ORDER BY d.IDTipoDocumento;
    CALL GetHistoricoRequerimento(p_IDRequerimento);
END //

DROP PROCEDURE IF EXISTS GetHistoricoRequerimento //
CREATE PROCEDURE GetHistoricoRequerimento(IN p_IDRequerimento INT)
BEGIN
    SELECT h.IDHistorico, h.IDRequerimento, h.Data, h.IDStatus, s.Texto AS Situacao, h.IDPasso, p.Texto AS Passo, h.Descricao,
           a.Description AS Utilizador
    FROM RequerimentoHistorico h
    LEFT JOIN DropDowns s ON s.TipoDados = 26 AND s.ID = h.IDStatus
    LEFT JOIN DropDowns p ON p.TipoDados = 72 AND p.ID = h.IDPasso
    LEFT JOIN AdminAccount a ON a.IDAccount = h.IDAccount
    WHERE h.IDRequerimento = p_IDRequerimento
    ORDER BY h.Data, h.IDHistorico;
END //

-- Requerimentos da entidade.
DROP PROCEDURE IF EXISTS GCC_GetHistoricoRequerimento //
CREATE PROCEDURE GCC_GetHistoricoRequerimento(IN p_IDEntidade INT)
BEGIN
    SELECT r.IDRequerimento, r.NumRequerimento, r.DataPedido, r.IDTipoRequerimento, t.Descricao AS Motivo, r.ValorLiquidar,
           r.Liquidado, r.IDStatus, s.Texto AS Situacao, r.IDPasso, p.Texto AS Passo
    FROM Requerimentos r
    JOIN TiposRequerimento t ON t.IDTipoRequerimento = r.IDTipoRequerimento
    LEFT JOIN DropDowns s ON s.TipoDados = 26 AND s.ID = r.IDStatus
    LEFT JOIN DropDowns p ON p.TipoDados = 72 AND p.ID = r.IDPasso
    WHERE r.IDEntidade = p_IDEntidade
    ORDER BY r.DataPedido DESC, r.IDRequerimento DESC;
END //

-- Passos do requerimento mais recente da entidade, marcando os já percorridos e o actual.
DROP PROCEDURE IF EXISTS GCC_GetPassoStatus //
CREATE PROCEDURE GCC_GetPassoStatus(IN p_IDEntidade BIGINT)
BEGIN
    DECLARE v_ID BIGINT;
    DECLARE v_Passo INT;
    SELECT IDRequerimento, IDPasso INTO v_ID, v_Passo FROM Requerimentos
    WHERE IDEntidade = p_IDEntidade ORDER BY IDRequerimento DESC LIMIT 1;
    SELECT v_ID AS IDRequerimento, (SELECT NumRequerimento FROM Requerimentos WHERE IDRequerimento = v_ID) AS NumRequerimento,
           p.ID AS IDPasso, p.Texto AS Passo, (v_Passo IS NOT NULL AND p.ID <= v_Passo) AS Percorrido, (p.ID = v_Passo) AS Actual
    FROM DropDowns p WHERE p.TipoDados = 72
    ORDER BY p.ID;
END //

-- Requerimentos para validação (pendentes ou em análise); p_idReq escolhe um.
DROP PROCEDURE IF EXISTS EX_GCC_ListaReqParaValidacao //
CREATE PROCEDURE EX_GCC_ListaReqParaValidacao(IN p_idReq INT)
BEGIN
    SELECT r.IDRequerimento, r.NumRequerimento, r.DataPedido, r.IDEntidade, en.NomeEntidade, t.Descricao AS Motivo, r.IDStatus,
           s.Texto AS Situacao,
           (SELECT COUNT(*) FROM RequerimentoDocumentos d WHERE d.IDRequerimento = r.IDRequerimento) AS NumDocumentos,
           (SELECT COUNT(*) FROM RequerimentoDocumentos d WHERE d.IDRequerimento = r.IDRequerimento AND d.Validado IS NULL) AS DocumentosPorValidar
    FROM Requerimentos r
    JOIN TiposRequerimento t ON t.IDTipoRequerimento = r.IDTipoRequerimento
    JOIN Entidades en ON en.IDEntidade = r.IDEntidade
    LEFT JOIN DropDowns s ON s.TipoDados = 26 AND s.ID = r.IDStatus
    WHERE r.IDStatus IN (1, 2) AND (p_idReq IS NULL OR p_idReq <= 0 OR r.IDRequerimento = p_idReq)
    ORDER BY r.DataPedido, r.IDRequerimento;
END //

-- Requerimentos deferidos de motivos que emitem carta e ainda sem carta emitida.
DROP PROCEDURE IF EXISTS GetListaRequerimentosDeferidosPorEmitir //
CREATE PROCEDURE GetListaRequerimentosDeferidosPorEmitir(IN p_IDTipo INT, IN p_DataInicio DATETIME, IN p_DataFim DATETIME,
                                                         IN p_IDDI INT, IN p_NumDoc VARCHAR(30), IN p_NomeEntidade VARCHAR(200))
BEGIN
    SELECT r.IDRequerimento, r.NumRequerimento, r.DataPedido, r.IDTipoRequerimento, t.Descricao AS Motivo, r.IDEntidade,
           en.NomeEntidade, en.IDDI, en.NDocDI AS NumDoc
    FROM Requerimentos r
    JOIN TiposRequerimento t ON t.IDTipoRequerimento = r.IDTipoRequerimento
    JOIN Entidades en ON en.IDEntidade = r.IDEntidade
    WHERE r.IDStatus = 3
      AND NOT EXISTS (SELECT 1 FROM CartasCacador c WHERE c.IDRequerimento = r.IDRequerimento AND c.Emitida = 1)
      AND (p_IDTipo IS NULL OR p_IDTipo <= 0 OR r.IDTipoRequerimento = p_IDTipo)
      AND (p_DataInicio IS NULL OR r.DataPedido >= p_DataInicio)
      AND (p_DataFim IS NULL OR r.DataPedido < DATE_ADD(DATE(p_DataFim), INTERVAL 1 DAY))
      AND (p_IDDI IS NULL OR p_IDDI <= 0 OR en.IDDI = p_IDDI)
      AND (NULLIF(p_NumDoc, '') IS NULL OR en.NDocDI = p_NumDoc)
      AND (NULLIF(p_NomeEntidade, '') IS NULL OR en.NomeEntidade LIKE CONCAT('%', p_NomeEntidade, '%'))
    ORDER BY r.DataPedido, r.IDRequerimento;
END //

-- Entidades que têm requerimentos.
DROP PROCEDURE IF EXISTS PesquisaEntidadesComRequerimentos //
CREATE PROCEDURE PesquisaEntidadesComRequerimentos(IN p_IDDI INT, IN p_NumDoc VARCHAR(30), IN p_Nome VARCHAR(200), IN p_NCarta VARCHAR(20))
BEGIN
    SELECT en.IDEntidade, en.NomeEntidade, en.IDDI, en.NDocDI AS NumDoc, en.NContribuinte,
           (SELECT NCarta FROM CartasCacador c WHERE c.IDEntidade = en.IDEntidade ORDER BY c.IDCartaCacador DESC LIMIT 1) AS NCarta,
           COUNT(r.IDRequerimento) AS NumRequerimentos, MAX(r.DataPedido) AS UltimoRequerimento
    FROM Entidades en JOIN Requerimentos r ON r.IDEntidade = en.IDEntidade
    WHERE (p_IDDI IS NULL OR p_IDDI <= 0 OR en.IDDI = p_IDDI)
      AND (NULLIF(p_NumDoc, '') IS NULL OR en.NDocDI = p_NumDoc)
      AND (NULLIF(p_Nome, '') IS NULL OR en.NomeEntidade LIKE CONCAT('%', p_Nome, '%'))
      AND (NULLIF(p_NCarta, '') IS NULL OR EXISTS (SELECT 1 FROM CartasCacador c WHERE c.IDEntidade = en.IDEntidade AND c.NCarta = p_NCarta))
    GROUP BY en.IDEntidade, en.NomeEntidade, en.IDDI, en.NDocDI, en.NContribuinte
    ORDER BY en.NomeEntidade;
END //

-- 0 se os documentos do requerimento são as versões actuais (nenhum requerimento posterior da
-- mesma entidade trouxe um documento do mesmo tipo), -1 se não.
DROP PROCEDURE IF EXISTS EX_ValidaVersaoRequerimento //
CREATE PROCEDURE EX_ValidaVersaoRequerimento(IN p_IDReq INT, OUT p_res INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Requerimentos WHERE IDRequerimento = p_IDReq) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O requerimento não existe.';
    END IF;
    SET p_res = IF(EXISTS (SELECT 1 FROM RequerimentoDocumentos d
                           JOIN Requerimentos r ON r.IDRequerimento = d.IDRequerimento
                           JOIN Requerimentos r2 ON r2.IDEntidade = r.IDEntidade AND r2.IDRequerimento > r.IDRequerimento
                           JOIN RequerimentoDocumentos d2 ON d2.IDRequerimento = r2.IDRequerimento AND d2.IDTipoDocumento = d.IDTipoDocumento
                           WHERE d.IDRequerimento = p_IDReq), -1, 0);
END //

-- Documento (mais recente) de um tipo num requerimento; p_strTabelaTipoDoc nomeia a tabela dos tipos.
DROP PROCEDURE IF EXISTS EX_GetIDDocumentRequerimento //
CREATE PROCEDURE EX_GetIDDocumentRequerimento(IN p_idTipoDocumento INT, IN p_strTabelaTipoDoc VARCHAR(100), IN p_idReqCarta INT)
BEGIN
    SELECT d.IDDocumento, d.IDTipoDocumento, tp.Nome AS TipoDocumento, d.Nome, d.Versao, d.Validado
    FROM RequerimentoDocumentos d JOIN TiposDocumentoRequerimento tp ON tp.IDTipoDocumento = d.IDTipoDocumento
    WHERE d.IDRequerimento = p_idReqCarta AND d.IDTipoDocumento = p_idTipoDocumento
      AND IFNULL(p_strTabelaTipoDoc, 'TiposDocumentoRequerimento') IN ('TiposDocumentoRequerimento', 'RequerimentoDocumentos')
    ORDER BY d.IDDocumento DESC;
END //

DROP PROCEDURE IF EXISTS EX_GetDocumentsRequerimento //
CREATE PROCEDURE EX_GetDocumentsRequerimento(IN p_idDocumento INT)
BEGIN
    SELECT IDDocumento, IDRequerimento, IDTipoDocumento, Nome, Ficheiro, NBytes, FileExtension, CAST(DataEmissao AS DATETIME) AS DataEmissao, Versao
    FROM RequerimentoDocumentos WHERE IDDocumento = p_idDocumento;
END //

-- ---------------------------------------------------------------------------------------------
-- Requerimentos: alterações de estado, documentos e entrega da carta
-- ---------------------------------------------------------------------------------------------

-- Valida os documentos (<Files><File><IdDocumento/><Validado/></File>...) e decide o requerimento:
-- deferido quando p_StatusRequerimento é 1, senão fica em análise e incompleto.
DROP PROCEDURE IF EXISTS sph_UPDATE_StatusDocumentos_StatusRequerimento //
CREATE PROCEDURE sph_UPDATE_StatusDocumentos_StatusRequerimento(IN p_StatusRequerimento TINYINT(1), IN p_XmlDocumentos LONGTEXT,
                                                                IN p_Descricao VARCHAR(500), IN p_IDUser BIGINT)
BEGIN
    DECLARE v_N INT;
    DECLARE v_I INT DEFAULT 1;
    DECLARE v_IDReq BIGINT;
    DECLARE v_Validado VARCHAR(10);
    SET v_N = IFNULL(ExtractValue(p_XmlDocumentos, 'count(/Files/File)'), 0);
    IF v_N = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Não foram indicados documentos.';
    END IF;
    SET v_IDReq = (SELECT IDRequerimento FROM RequerimentoDocumentos
                   WHERE IDDocumento = ExtractValue(p_XmlDocumentos, '/Files/File[1]/IdDocumento'));
    IF v_IDReq IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O documento não existe.';
    END IF;
    WHILE v_I <= v_N DO
        SET v_Validado = ExtractValue(p_XmlDocumentos, '/Files/File[$v_I]/Validado');
        UPDATE RequerimentoDocumentos SET Validado = (v_Validado IN ('1', 'true'))
        WHERE IDDocumento = ExtractValue(p_XmlDocumentos, '/Files/File[$v_I]/IdDocumento') AND IDRequerimento = v_IDReq;
        SET v_I = v_I + 1;
    END WHILE;
    UPDATE Requerimentos
    SET Status = IFNULL(p_StatusRequerimento, 0), IDStatus = IF(p_StatusRequerimento = 1, 3, 2), IDPasso = IF(p_StatusRequerimento = 1, 3, 2),
        Incompleto = IF(p_StatusRequerimento = 1, 0, 1), DataAlteracao = NOW()
    WHERE IDRequerimento = v_IDReq;
    -- Deferido: a carta a emitir (o mesmo número e a via seguinte se a entidade já tem carta; a
    -- emissão e a renovação valem 10 anos).
    IF p_StatusRequerimento = 1 AND NOT EXISTS (SELECT 1 FROM CartasCacador WHERE IDRequerimento = v_IDReq) THEN
        INSERT INTO CartasCacador (IDEntidade, NCarta, NVia, CodDistrito, DataSituacao, DataValidade, IDStatus, IDRequerimento, PorEquivalencia, Emitida)
        SELECT r.IDEntidade, c.NCarta, IFNULL(c.NVia + 1, 1),
               IFNULL(c.CodDistrito, (SELECT co.IDParent FROM Entidades en JOIN DivisaoAdministrativa fr ON fr.IDDivisaoAdministrativa = en.IDDA
                                      JOIN DivisaoAdministrativa co ON co.IDDivisaoAdministrativa = fr.IDParent WHERE en.IDEntidade = r.IDEntidade)),
               NOW(), IF(r.IDTipoRequerimento IN (2, 4) AND c.DataValidade IS NOT NULL, c.DataValidade, DATE_ADD(CURDATE(), INTERVAL 10 YEAR)),
               1, r.IDRequerimento, r.IDTipoRequerimento = 5, 0
        FROM Requerimentos r
        LEFT JOIN CartasCacador c ON c.IDCartaCacador = (SELECT MAX(IDCartaCacador) FROM CartasCacador WHERE IDEntidade = r.IDEntidade)
        WHERE r.IDRequerimento = v_IDReq;
    END IF;
    INSERT INTO RequerimentoHistorico (IDRequerimento, Data, IDStatus, IDPasso, Descricao, IDAccount)
    SELECT IDRequerimento, NOW(), IDStatus, IDPasso, p_Descricao, p_IDUser FROM Requerimentos WHERE IDRequerimento = v_IDReq;
END //

-- Substitui o ficheiro de um documento (nova versão, por validar).
DROP PROCEDURE IF EXISTS sph_UPDATE_Documento //
CREATE PROCEDURE sph_UPDATE_Documento(IN p_IdDocumento BIGINT, IN p_File LONGBLOB, IN p_FileExtension VARCHAR(20), IN p_IDUser BIGINT)
BEGIN
    UPDATE RequerimentoDocumentos
    SET Ficheiro = p_File, NBytes = IFNULL(LENGTH(p_File), 0), FileExtension = p_FileExtension, Versao = Versao + 1,
        Validado = NULL, IDAccount = p_IDUser, DataRegisto = NOW()
    WHERE IDDocumento = p_IdDocumento;
END //

-- Regista a entrega (ou não) da carta antiga do requerimento.
DROP PROCEDURE IF EXISTS sph_UPDATE_CartaCacadorEntregue //
CREATE PROCEDURE sph_UPDATE_CartaCacadorEntregue(IN p_IdRequerimento BIGINT, IN p_IsEntregue TINYINT(1), IN p_IdAccount BIGINT)
BEGIN
    DECLARE v_IDEntidade BIGINT;
    SET v_IDEntidade = (SELECT IDEntidade FROM Requerimentos WHERE IDRequerimento = p_IdRequerimento);
    IF v_IDEntidade IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O requerimento não existe.';
    END IF;
    UPDATE Requerimentos SET EntregouCarta = IFNULL(p_IsEntregue, 0), DataAlteracao = NOW() WHERE IDRequerimento = p_IdRequerimento;
    UPDATE CartasCacador SET Entregue = IFNULL(p_IsEntregue, 0)
    WHERE IDEntidade = v_IDEntidade AND Emitida = 1 AND IFNULL(IDRequerimento, 0) <> p_IdRequerimento;
    INSERT INTO RequerimentoHistorico (IDRequerimento, Data, IDStatus, IDPasso, Descricao, IDAccount)
    SELECT IDRequerimento, NOW(), IDStatus, IDPasso, IF(p_IsEntregue = 1, 'Carta de caçador entregue.', 'Carta de caçador não entregue.'), p_IdAccount
    FROM Requerimentos WHERE IDRequerimento = p_IdRequerimento;
END //

-- ---------------------------------------------------------------------------------------------
-- Referências de pagamento e mails (caixa de saída EmailsOutbox)
-- ---------------------------------------------------------------------------------------------

-- Referência Multibanco do requerimento (criada na primeira consulta).
DROP PROCEDURE IF EXISTS EX_GetReferenciaPagamento //
CREATE PROCEDURE EX_GetReferenciaPagamento(IN p_idReq INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM RequerimentoReferenciasMB WHERE IDRequerimento = p_idReq AND IDEstado <> 4) THEN
        INSERT INTO RequerimentoReferenciasMB (IDRequerimento, EntidadeMB, Referencia, Valor, IDEstado, DataEmissao)
        SELECT r.IDRequerimento, IFNULL((SELECT Texto FROM DropDowns WHERE TipoDados = 6 ORDER BY ID LIMIT 1), '10611'),
               CONCAT('8', LPAD(r.IDRequerimento, 6, '0'), LPAD(MOD(r.IDRequerimento * 97, 100), 2, '0')), r.ValorLiquidar, 1, NOW()
        FROM Requerimentos r WHERE r.IDRequerimento = p_idReq AND r.ValorLiquidar > 0 AND r.Liquidado = 0;
    END IF;
    SELECT m.IDReferencia, m.IDRequerimento, r.NumRequerimento, m.EntidadeMB, m.Referencia, m.Valor, m.IDEstado,
           CASE m.IDEstado WHEN 1 THEN 'Emitida' WHEN 2 THEN 'Enviada' WHEN 3 THEN 'Paga' ELSE 'Anulada' END AS Estado,
           m.DataEmissao, m.DataEstado, m.Email
    FROM RequerimentoReferenciasMB m JOIN Requerimentos r ON r.IDRequerimento = m.IDRequerimento
    WHERE m.IDRequerimento = p_idReq AND m.IDEstado <> 4
    ORDER BY m.IDReferencia DESC;
END //

-- Marca a referência do requerimento como enviada para o e-mail e põe o mail na caixa de saída;
-- p_Resultado = 1 feito, 0 sem referência por pagar.
DROP PROCEDURE IF EXISTS EX_AlteraEstadoRefMB //
CREATE PROCEDURE EX_AlteraEstadoRefMB(IN p_Email VARCHAR(200), IN p_idReqCarta INT, OUT p_Resultado INT)
BEGIN
    DECLARE v_IDRef BIGINT;
    SET v_IDRef = (SELECT MAX(IDReferencia) FROM RequerimentoReferenciasMB WHERE IDRequerimento = p_idReqCarta AND IDEstado IN (1, 2));
    IF v_IDRef IS NULL OR NULLIF(p_Email, '') IS NULL THEN
        SET p_Resultado = 0;
    ELSE
        UPDATE RequerimentoReferenciasMB SET IDEstado = 2, DataEstado = NOW(), Email = p_Email WHERE IDReferencia = v_IDRef;
        INSERT INTO EmailsOutbox (Origem, Destinatario, Assunto, Corpo, IDRequerimento, DataCriacao)
        SELECT 'EX_AlteraEstadoRefMB', p_Email, CONCAT('Referência de pagamento do requerimento ', r.NumRequerimento),
               CONCAT('Para pagar o requerimento ', r.NumRequerimento, ' use a referência Multibanco: Entidade ', m.EntidadeMB,
                      ', Referência ', m.Referencia, ', Valor ', m.Valor, ' €.'), r.IDRequerimento, NOW()
        FROM RequerimentoReferenciasMB m JOIN Requerimentos r ON r.IDRequerimento = m.IDRequerimento
        WHERE m.IDReferencia = v_IDRef;
        SET p_Resultado = 1;
    END IF;
END //

-- Mail das referências por pagar dos requerimentos das entidades inscritas no plano de exame.
DROP PROCEDURE IF EXISTS spt_SendEmailEnvioRefPagamentoRequerimento2 //
CREATE PROCEDURE spt_SendEmailEnvioRefPagamentoRequerimento2(IN p_idPlanoExame INT)
BEGIN
    INSERT INTO EmailsOutbox (Origem, Destinatario, Assunto, Corpo, IDRequerimento, DataCriacao)
    SELECT 'spt_SendEmailEnvioRefPagamentoRequerimento2', en.Email, CONCAT('Referência de pagamento do requerimento ', r.NumRequerimento),
           CONCAT('Caro(a) ', en.NomeEntidade, ', para pagar o requerimento ', r.NumRequerimento, ' use a referência Multibanco: Entidade ',
                  m.EntidadeMB, ', Referência ', m.Referencia, ', Valor ', m.Valor, ' €.'), r.IDRequerimento, NOW()
    FROM RequerimentoReferenciasMB m
    JOIN Requerimentos r ON r.IDRequerimento = m.IDRequerimento
    JOIN Entidades en ON en.IDEntidade = r.IDEntidade
    WHERE m.IDEstado IN (1, 2) AND en.Email IS NOT NULL
      AND r.IDEntidade IN (SELECT i.IDEntidadeUtente FROM Inscricoes i JOIN InscricoesItems ii ON ii.IDInscricao = i.IDInscricao
                           WHERE ii.IDPlanoExame = p_idPlanoExame);
END //

-- Mail de submissão do requerimento (para o utilizador que o fez, senão para a entidade).
DROP PROCEDURE IF EXISTS sph_SendEmail_SubmitSucess //
CREATE PROCEDURE sph_SendEmail_SubmitSucess(IN p_IdRequerimento BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Requerimentos WHERE IDRequerimento = p_IdRequerimento) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O requerimento não existe.';
    END IF;
    INSERT INTO EmailsOutbox (Origem, Destinatario, Assunto, Corpo, IDRequerimento, DataCriacao)
    SELECT 'sph_SendEmail_SubmitSucess', COALESCE(a.Email, en.Email), CONCAT('Requerimento ', r.NumRequerimento, ' submetido'),
           CONCAT('Caro(a) ', en.NomeEntidade, ', o seu requerimento ', r.NumRequerimento, ' (', t.Descricao, ') foi submetido em ',
                  DATE_FORMAT(r.DataPedido, '%d-%m-%Y'), '. Valor a pagar: ', r.ValorLiquidar, ' €. Será informado da decisão.'),
           r.IDRequerimento, NOW()
    FROM Requerimentos r
    JOIN Entidades en ON en.IDEntidade = r.IDEntidade
    JOIN TiposRequerimento t ON t.IDTipoRequerimento = r.IDTipoRequerimento
    LEFT JOIN AdminAccount a ON a.IDAccount = r.IDAccount
    WHERE r.IDRequerimento = p_IdRequerimento;
END //

-- Mail de submissão que pede a entrega da carta actual.
DROP PROCEDURE IF EXISTS sph_SendEmail_EntregaCartaCacador //
CREATE PROCEDURE sph_SendEmail_EntregaCartaCacador(IN p_IdRequerimento BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Requerimentos WHERE IDRequerimento = p_IdRequerimento) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O requerimento não existe.';
    END IF;
    INSERT INTO EmailsOutbox (Origem, Destinatario, Assunto, Corpo, IDRequerimento, DataCriacao)
    SELECT 'sph_SendEmail_EntregaCartaCacador', COALESCE(a.Email, en.Email),
           CONCAT('Requerimento ', r.NumRequerimento, ' submetido: entrega da carta de caçador'),
           CONCAT('Caro(a) ', en.NomeEntidade, ', o seu requerimento ', r.NumRequerimento, ' (', t.Descricao, ') foi submetido em ',
                  DATE_FORMAT(r.DataPedido, '%d-%m-%Y'), '. Entregue a sua carta de caçador actual',
                  IFNULL(CONCAT(' (n.º ', c.NCarta, ')'), ''), ' nos serviços, para que o requerimento possa ser decidido.'),
           r.IDRequerimento, NOW()
    FROM Requerimentos r
    JOIN Entidades en ON en.IDEntidade = r.IDEntidade
    JOIN TiposRequerimento t ON t.IDTipoRequerimento = r.IDTipoRequerimento
    LEFT JOIN AdminAccount a ON a.IDAccount = r.IDAccount
    LEFT JOIN CartasCacador c ON c.IDCartaCacador = (SELECT MAX(IDCartaCacador) FROM CartasCacador WHERE IDEntidade = r.IDEntidade)
    WHERE r.IDRequerimento = p_IdRequerimento;
END //

-- ---------------------------------------------------------------------------------------------
-- Ofícios
-- ---------------------------------------------------------------------------------------------

-- Um ofício (p_IDOficio) ou todos.
DROP PROCEDURE IF EXISTS GEC_GetOficio //
CREATE PROCEDURE GEC_GetOficio(IN p_IDOficio INT)
BEGIN
    SELECT IDOficio, NomeEntidade, Morada, CodigoPostal, SuaRef, SuaData, NossaRef, NossaData, Assunto, Texto, Observacoes, DataRegisto
    FROM Oficios
    WHERE p_IDOficio IS NULL OR IDOficio = p_IDOficio
    ORDER BY IDOficio DESC;
END //

-- Regista o ofício e devolve os dados da sua impressão.
DROP PROCEDURE IF EXISTS GEC_SendOficio //
CREATE PROCEDURE GEC_SendOficio(IN p_NomeEntidade VARCHAR(200), IN p_Morada VARCHAR(300), IN p_CodigoPostal VARCHAR(50),
                                IN p_SuaRef VARCHAR(100), IN p_SuaData VARCHAR(50), IN p_NossaRef VARCHAR(100), IN p_NossaData VARCHAR(50),
                                IN p_Assunto VARCHAR(300), IN p_Texto TEXT, IN p_Observacoes TEXT)
BEGIN
    IF NULLIF(p_NomeEntidade, '') IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Indique o destinatário do ofício.';
    END IF;
    INSERT INTO Oficios (NomeEntidade, Morada, CodigoPostal, SuaRef, SuaData, NossaRef, NossaData, Assunto, Texto, Observacoes, DataRegisto)
    VALUES (p_NomeEntidade, p_Morada, p_CodigoPostal, p_SuaRef, p_SuaData, p_NossaRef, p_NossaData, p_Assunto, p_Texto, p_Observacoes, NOW());
    CALL GEC_GetOficio(LAST_INSERT_ID());
END //

DELIMITER ;
