-- Procedimentos de autos de infracção.
USE inscricoes;
SET NAMES utf8mb4 COLLATE utf8mb4_unicode_ci;

DELIMITER //

-- Processo ligado a um pedido de workflow (tipo de entidade 'Processo de Infracção').
DROP FUNCTION IF EXISTS INF_ProcessoDoPedido //
CREATE FUNCTION INF_ProcessoDoPedido(p_IDPedido BIGINT) RETURNS BIGINT READS SQL DATA
BEGIN
    RETURN (SELECT p.IDProcesso
            FROM WFPedido w
            JOIN WFTipoEntidade t ON t.IDTipoEntidade = w.IDTipoEntidade AND t.Descricao = 'Processo de Infracção'
            JOIN INF_Processos p ON p.IDProcesso = w.IDEntidade
            WHERE w.IDPedido = p_IDPedido);
END //

-- Dados de uma entidade para os processos: a entidade, os seus processos e os estados da carta.
DROP PROCEDURE IF EXISTS INF_CarregaDadosEntidade //
CREATE PROCEDURE INF_CarregaDadosEntidade(IN p_IDEntidade BIGINT, IN p_IDAccount BIGINT)
BEGIN
    SELECT e.IDEntidade, e.NomeEntidade, e.NContribuinte, e.IDDI, d.Descricao AS DocumentoIdentificacao, e.NDocDI,
           e.DtNascimento, e.MoradaP, e.LocalidadeP, e.Telefone1, e.Email
    FROM Entidades e LEFT JOIN DocumentosIdentificacao d ON d.IDDI = e.IDDI
    WHERE e.IDEntidade = p_IDEntidade;

    SELECT p.IDProcesso, p.NumProcesso, p.IDTipoProcesso, tp.Texto AS TipoProcesso, a.NumAuto, p.DataInfraccao,
           p.IDEstado, es.Descricao AS Estado, es.Fechado, p.DataEstado, p.Inibido
    FROM INF_Processos p
    JOIN INF_Autos a ON a.IDAuto = p.IDAuto
    JOIN INF_EstadosProcesso es ON es.IDEstado = p.IDEstado
    LEFT JOIN DropDowns tp ON tp.TipoDados = 35 AND tp.ID = p.IDTipoProcesso
    WHERE p.IDEntidadeInfractora = p_IDEntidade
    ORDER BY p.DataInfraccao DESC;

    -- Uma carta sem estados registados dá uma linha sem descrição.
    SELECT c.IDCartaCacador, c.NCarta, ce.IDStatus, ec.Descricao, ec.DescricaoAbreviada, ce.DataInicio, ce.DataInibicao
    FROM CartasCacador c
    LEFT JOIN CartaCacadorEstados ce ON ce.IDCartaCacador = c.IDCartaCacador AND ce.Activo = 1
    LEFT JOIN EstadosCarta ec ON ec.IDStatus = ce.IDStatus
    WHERE c.IDEntidade = p_IDEntidade
    ORDER BY c.IDCartaCacador, ce.DataInicio;
END //

-- Um auto: os seus dados e os processos (infractores) que dele nasceram.
DROP PROCEDURE IF EXISTS INF_CarregaDadosAuto //
CREATE PROCEDURE INF_CarregaDadosAuto(IN p_IDAuto BIGINT)
BEGIN
    SELECT a.IDAuto, a.NumAuto, a.DataAuto, a.IDTipoInfraccao, ti.Texto AS TipoInfraccao, a.IDEntidadeAutuante,
           ea.Texto AS EntidadeAutuante, a.IDConcelho, c.Descricao AS Concelho, a.Local, a.Descricao
    FROM INF_Autos a
    LEFT JOIN DropDowns ti ON ti.TipoDados = 36 AND ti.ID = a.IDTipoInfraccao
    LEFT JOIN DropDowns ea ON ea.TipoDados = 37 AND ea.ID = a.IDEntidadeAutuante
    LEFT JOIN DivisaoAdministrativa c ON c.IDDivisaoAdministrativa = a.IDConcelho
    WHERE a.IDAuto = p_IDAuto;

    SELECT p.IDProcesso, p.NumProcesso, p.IDTipoProcesso, p.IDEntidadeInfractora, e.NomeEntidade, p.DataInfraccao,
           p.IDEstado, es.Descricao AS Estado
    FROM INF_Processos p
    JOIN INF_EstadosProcesso es ON es.IDEstado = p.IDEstado
    LEFT JOIN Entidades e ON e.IDEntidade = p.IDEntidadeInfractora
    WHERE p.IDAuto = p_IDAuto
    ORDER BY p.IDProcesso;
END //

-- Informação completa de um auto: o auto, os infractores identificados e as descrições dos factos.
DROP PROCEDURE IF EXISTS INF_AutoGetInformacao //
CREATE PROCEDURE INF_AutoGetInformacao(IN p_IDAuto BIGINT)
BEGIN
    SELECT a.IDAuto, a.NumAuto, a.DataAuto, ti.Texto AS TipoInfraccao, ea.Texto AS EntidadeAutuante,
           c.Descricao AS Concelho, a.Local, a.Descricao
    FROM INF_Autos a
    LEFT JOIN DropDowns ti ON ti.TipoDados = 36 AND ti.ID = a.IDTipoInfraccao
    LEFT JOIN DropDowns ea ON ea.TipoDados = 37 AND ea.ID = a.IDEntidadeAutuante
    LEFT JOIN DivisaoAdministrativa c ON c.IDDivisaoAdministrativa = a.IDConcelho
    WHERE a.IDAuto = p_IDAuto;

    SELECT p.IDProcesso, p.NumProcesso, e.IDEntidade, e.NomeEntidade, e.NContribuinte, e.NDocDI,
           (SELECT MAX(cc.NCarta) FROM CartasCacador cc WHERE cc.IDEntidade = e.IDEntidade) AS NCarta
    FROM INF_Processos p JOIN Entidades e ON e.IDEntidade = p.IDEntidadeInfractora
    WHERE p.IDAuto = p_IDAuto
    ORDER BY p.IDProcesso;

    SELECT d.IDProcesso, d.IDTipoInfraccao, ti.Texto AS TipoInfraccao, d.Descricao
    FROM INF_ProcessosDescricoes d
    JOIN INF_Processos p ON p.IDProcesso = d.IDProcesso
    LEFT JOIN DropDowns ti ON ti.TipoDados = 36 AND ti.ID = d.IDTipoInfraccao
    WHERE p.IDAuto = p_IDAuto
    ORDER BY d.IDProcesso, d.IDTipoInfraccao;
END //

-- Grava os dados gerais do processo de um infractor de um auto (cria-o ou actualiza-o); devolve o IDProcesso.
-- Sem número, o processo novo recebe o seguinte do ano (AAAA0001...).
DROP PROCEDURE IF EXISTS INF_Processo_Save //
CREATE PROCEDURE INF_Processo_Save(IN p_IDAuto BIGINT, IN p_IDTipoProcesso INT, IN p_IDEntidadeInfractora BIGINT,
                                   IN p_DataInfraccao DATETIME, IN p_IDAccount BIGINT, IN p_NumProcesso BIGINT)
BEGIN
    DECLARE v_ID BIGINT;
    DECLARE v_Num BIGINT DEFAULT p_NumProcesso;
    DECLARE v_Estado INT;
    IF NOT EXISTS (SELECT 1 FROM INF_Autos WHERE IDAuto = p_IDAuto) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Auto inexistente.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM Entidades WHERE IDEntidade = p_IDEntidadeInfractora) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Entidade infractora inexistente.';
    END IF;
    SELECT MIN(IDEstado) INTO v_Estado FROM INF_EstadosProcesso WHERE IDTipoProcesso = p_IDTipoProcesso;
    IF v_Estado IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Tipo de processo inexistente.';
    END IF;
    SELECT IDProcesso INTO v_ID FROM INF_Processos WHERE IDAuto = p_IDAuto AND IDEntidadeInfractora = p_IDEntidadeInfractora;
    IF v_ID IS NULL THEN
        IF v_Num IS NULL THEN
            SELECT GREATEST(IFNULL(MAX(NumProcesso), 0), YEAR(p_DataInfraccao) * 10000) + 1 INTO v_Num
            FROM INF_Processos WHERE NumProcesso DIV 10000 = YEAR(p_DataInfraccao);
        END IF;
        INSERT INTO INF_Processos (NumProcesso, IDAuto, IDTipoProcesso, IDEntidadeInfractora, DataInfraccao, IDEstado, DataEstado, IDAccount, DataRegisto)
        VALUES (v_Num, p_IDAuto, p_IDTipoProcesso, p_IDEntidadeInfractora, p_DataInfraccao, v_Estado, NOW(), p_IDAccount, NOW());
        SET v_ID = LAST_INSERT_ID();
    ELSE
        UPDATE INF_Processos
        SET IDEstado = IF(IDTipoProcesso = p_IDTipoProcesso, IDEstado, v_Estado), IDTipoProcesso = p_IDTipoProcesso,
            DataInfraccao = p_DataInfraccao, NumProcesso = IFNULL(p_NumProcesso, NumProcesso), IDAccount = p_IDAccount
        WHERE IDProcesso = v_ID;
    END IF;
    SELECT v_ID AS IDProcesso;
END //

DROP PROCEDURE IF EXISTS INF_TiposProcessoPropriedades_Get //
CREATE PROCEDURE INF_TiposProcessoPropriedades_Get(IN p_IDTipoProcesso INT)
BEGIN
    SELECT IDPropriedade, IDTipoProcesso, Propriedade, Descricao, TipoDados, Ordem
    FROM INF_TiposProcessoPropriedades WHERE IDTipoProcesso = p_IDTipoProcesso ORDER BY Ordem, IDPropriedade;
END //

-- Propriedades do processo de um pedido: <ROOT><P><N>Propriedade</N><V>Valor</V></P>...</ROOT>. Só as
-- propriedades do tipo do processo; um valor vazio apaga a propriedade.
DROP PROCEDURE IF EXISTS INF_ProcessosGravaPropriedades //
CREATE PROCEDURE INF_ProcessosGravaPropriedades(IN p_IDPedido BIGINT, IN p_XmlPropriedades LONGTEXT, IN p_IDAccount BIGINT)
BEGIN
    DECLARE v_ID BIGINT DEFAULT INF_ProcessoDoPedido(p_IDPedido);
    DECLARE v_N INT;
    DECLARE v_I INT DEFAULT 1;
    DECLARE v_Nome VARCHAR(50);
    DECLARE v_Valor TEXT;
    IF v_ID IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O pedido não tem processo de infracção.';
    END IF;
    SET v_N = ExtractValue(p_XmlPropriedades, 'count(/ROOT/P)');
    WHILE v_I <= v_N DO
        SET v_Nome = ExtractValue(p_XmlPropriedades, CONCAT('/ROOT/P[', v_I, ']/N'));
        SET v_Valor = ExtractValue(p_XmlPropriedades, CONCAT('/ROOT/P[', v_I, ']/V'));
        IF NOT EXISTS (SELECT 1 FROM INF_TiposProcessoPropriedades tp JOIN INF_Processos p ON p.IDTipoProcesso = tp.IDTipoProcesso
                       WHERE p.IDProcesso = v_ID AND tp.Propriedade = v_Nome) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Propriedade não definida para o tipo do processo.';
        END IF;
        IF v_Valor = '' THEN
            DELETE FROM INF_ProcessosPropriedades WHERE IDProcesso = v_ID AND Propriedade = v_Nome;
        ELSE
            INSERT INTO INF_ProcessosPropriedades (IDProcesso, Propriedade, Valor, IDAccount, DataAlteracao)
            VALUES (v_ID, v_Nome, v_Valor, p_IDAccount, NOW())
            ON DUPLICATE KEY UPDATE Valor = v_Valor, IDAccount = p_IDAccount, DataAlteracao = NOW();
        END IF;
        SET v_I = v_I + 1;
    END WHILE;
END //

DROP PROCEDURE IF EXISTS INF_ProcessosLePropriedades //
CREATE PROCEDURE INF_ProcessosLePropriedades(IN p_IDPedido BIGINT)
BEGIN
    SELECT pp.Propriedade, pp.Valor
    FROM INF_ProcessosPropriedades pp
    WHERE pp.IDProcesso = INF_ProcessoDoPedido(p_IDPedido)
    ORDER BY pp.Propriedade;
END //

DROP PROCEDURE IF EXISTS INF_GetIDProcessoPorIDPedido //
CREATE PROCEDURE INF_GetIDProcessoPorIDPedido(IN p_IDPedido BIGINT)
BEGIN
    SELECT p.IDProcesso FROM INF_Processos p WHERE p.IDProcesso = INF_ProcessoDoPedido(p_IDPedido);
END //

DROP PROCEDURE IF EXISTS INF_GetNumProcessoPorPedido //
CREATE PROCEDURE INF_GetNumProcessoPorPedido(IN p_IDPedido BIGINT)
BEGIN
    SELECT CAST(p.NumProcesso AS CHAR) AS NumProcesso FROM INF_Processos p WHERE p.IDProcesso = INF_ProcessoDoPedido(p_IDPedido);
END //

-- Listagens de infractores: por tipo de processo e por tipo de infracção (sem filtro: todos).
DROP PROCEDURE IF EXISTS INF_ListaInfractoresPorProcesso //
CREATE PROCEDURE INF_ListaInfractoresPorProcesso(IN p_IDTipoProcesso BIGINT)
BEGIN
    SELECT tp.Texto AS TipoProcesso, p.NumProcesso, e.NomeEntidade, e.NContribuinte, a.NumAuto, p.DataInfraccao,
           ti.Texto AS TipoInfraccao, es.Descricao AS Estado
    FROM INF_Processos p
    JOIN INF_Autos a ON a.IDAuto = p.IDAuto
    JOIN Entidades e ON e.IDEntidade = p.IDEntidadeInfractora
    JOIN INF_EstadosProcesso es ON es.IDEstado = p.IDEstado
    LEFT JOIN DropDowns tp ON tp.TipoDados = 35 AND tp.ID = p.IDTipoProcesso
    LEFT JOIN DropDowns ti ON ti.TipoDados = 36 AND ti.ID = a.IDTipoInfraccao
    WHERE p_IDTipoProcesso IS NULL OR p.IDTipoProcesso = p_IDTipoProcesso
    ORDER BY tp.Texto, e.NomeEntidade, p.NumProcesso;
END //

DROP PROCEDURE IF EXISTS INF_ListaInfractoresPorInfraccao //
CREATE PROCEDURE INF_ListaInfractoresPorInfraccao(IN p_IDTipoInfraccao BIGINT)
BEGIN
    SELECT ti.Texto AS TipoInfraccao, p.NumProcesso, e.NomeEntidade, e.NContribuinte, a.NumAuto, p.DataInfraccao,
           tp.Texto AS TipoProcesso, es.Descricao AS Estado
    FROM INF_Processos p
    JOIN INF_Autos a ON a.IDAuto = p.IDAuto
    JOIN Entidades e ON e.IDEntidade = p.IDEntidadeInfractora
    JOIN INF_EstadosProcesso es ON es.IDEstado = p.IDEstado
    LEFT JOIN DropDowns tp ON tp.TipoDados = 35 AND tp.ID = p.IDTipoProcesso
    LEFT JOIN DropDowns ti ON ti.TipoDados = 36 AND ti.ID = a.IDTipoInfraccao
    WHERE p_IDTipoInfraccao IS NULL OR a.IDTipoInfraccao = p_IDTipoInfraccao
    ORDER BY ti.Texto, e.NomeEntidade, p.NumProcesso;
END //

DROP PROCEDURE IF EXISTS INF_PCrime_Decisoes_GetPorCategoria //
CREATE PROCEDURE INF_PCrime_Decisoes_GetPorCategoria(IN p_Categoria VARCHAR(50))
BEGIN
    SELECT IDDecisao, Descricao, Categoria, Suspensao, Inibicao FROM INF_Decisoes WHERE Categoria = p_Categoria ORDER BY IDDecisao;
END //

DROP PROCEDURE IF EXISTS INF_GetDecisaoParaSupensaoProcesso //
CREATE PROCEDURE INF_GetDecisaoParaSupensaoProcesso()
BEGIN
    SELECT IDDecisao, Descricao, Inibicao FROM INF_Decisoes WHERE Suspensao = 1 ORDER BY IDDecisao;
END //

-- Uma decisão do processo crime, com a apreensão da carta.
DROP PROCEDURE IF EXISTS INF_ProcessoCrimeGravaDecisao //
CREATE PROCEDURE INF_ProcessoCrimeGravaDecisao(IN p_IDProcesso BIGINT, IN p_IDDecisao INT, IN p_DataDecisao DATETIME,
                                               IN p_CartaApreendida TINYINT, IN p_IDAccount BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM INF_Processos WHERE IDProcesso = p_IDProcesso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Processo inexistente.';
    END IF;
    INSERT INTO INF_ProcessosDecisoes (IDProcesso, IDDecisao, DataDecisao, Inibido, CartaApreendida, IDAccount, DataRegisto)
    SELECT p_IDProcesso, d.IDDecisao, p_DataDecisao, d.Inibicao, IFNULL(p_CartaApreendida, 0), p_IDAccount, NOW()
    FROM INF_Decisoes d WHERE d.IDDecisao = p_IDDecisao;
    IF ROW_COUNT() = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Decisão inexistente.';
    END IF;
    UPDATE INF_Processos SET DataDecisao = p_DataDecisao, CartaApreendida = IFNULL(p_CartaApreendida, 0), IDAccount = p_IDAccount
    WHERE IDProcesso = p_IDProcesso;
END //

DROP PROCEDURE IF EXISTS INF_ProcessoCrimeCartaApreendida //
CREATE PROCEDURE INF_ProcessoCrimeCartaApreendida(IN p_IDProcesso BIGINT)
BEGIN
    SELECT CartaApreendida FROM INF_Processos WHERE IDProcesso = p_IDProcesso;
END //

-- Decisão com período (suspensão ou inibição); devolve a decisão gravada.
DROP PROCEDURE IF EXISTS INF_SAVE_CrimeCaca_ProcessosDecisoes //
CREATE PROCEDURE INF_SAVE_CrimeCaca_ProcessosDecisoes(IN p_Inibido TINYINT, IN p_IDProcesso BIGINT, IN p_IDDecisao INT,
        IN p_DataDecisao DATETIME, IN p_DataInicioDecisao DATETIME, IN p_DataFimDecisao DATETIME, IN p_LastUserID BIGINT)
BEGIN
    IF p_DataFimDecisao < p_DataInicioDecisao THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A data de fim é anterior à data de início.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM INF_Processos WHERE IDProcesso = p_IDProcesso)
       OR NOT EXISTS (SELECT 1 FROM INF_Decisoes WHERE IDDecisao = p_IDDecisao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Processo ou decisão inexistente.';
    END IF;
    INSERT INTO INF_ProcessosDecisoes (IDProcesso, IDDecisao, DataDecisao, DataInicioDecisao, DataFimDecisao, Inibido, IDAccount, DataRegisto)
    VALUES (p_IDProcesso, p_IDDecisao, p_DataDecisao, p_DataInicioDecisao, p_DataFimDecisao, IFNULL(p_Inibido, 0), p_LastUserID, NOW());
    SELECT pd.IDProcessoDecisao, pd.IDProcesso, pd.IDDecisao, d.Descricao, pd.DataDecisao, pd.DataInicioDecisao, pd.DataFimDecisao, pd.Inibido
    FROM INF_ProcessosDecisoes pd JOIN INF_Decisoes d ON d.IDDecisao = pd.IDDecisao
    WHERE pd.IDProcessoDecisao = LAST_INSERT_ID();
END //

DROP PROCEDURE IF EXISTS INF_GET_CrimeCaca_ProcessosDecisoes //
CREATE PROCEDURE INF_GET_CrimeCaca_ProcessosDecisoes(IN p_IDProcesso BIGINT)
BEGIN
    SELECT pd.IDProcessoDecisao, pd.IDProcesso, pd.IDDecisao, d.Descricao, d.Categoria, pd.DataDecisao, pd.DataInicioDecisao,
           pd.DataFimDecisao, pd.Inibido, pd.CartaApreendida, pd.Observacoes, pd.Activo
    FROM INF_ProcessosDecisoes pd JOIN INF_Decisoes d ON d.IDDecisao = pd.IDDecisao
    WHERE pd.IDProcesso = p_IDProcesso
    ORDER BY pd.DataDecisao, pd.IDProcessoDecisao;
END //

DROP PROCEDURE IF EXISTS INF_ProcessoCrimeGetDecisoes //
CREATE PROCEDURE INF_ProcessoCrimeGetDecisoes(IN p_IDProcesso BIGINT)
BEGIN
    SELECT pd.IDDecisao, d.Descricao, d.Categoria, pd.DataDecisao, pd.DataInicioDecisao, pd.DataFimDecisao, pd.Inibido
    FROM INF_ProcessosDecisoes pd JOIN INF_Decisoes d ON d.IDDecisao = pd.IDDecisao
    WHERE pd.IDProcesso = p_IDProcesso AND pd.Activo = 1
    ORDER BY pd.IDDecisao;
END //

-- Decisões do processo crime (<ROOT><DS><D>id</D></DS>...</ROOT>): substituem as activas. Uma decisão
-- final encerra o processo; uma data de inibição ou uma decisão de inibição inibem o infractor.
DROP PROCEDURE IF EXISTS INF_ProcessoCrimeGravaDecisoes //
CREATE PROCEDURE INF_ProcessoCrimeGravaDecisoes(IN p_IDProcesso BIGINT, IN p_XMLDecisoes LONGTEXT, IN p_DataDecisao DATETIME,
        IN p_DataInibicao DATETIME, IN p_OutraDecisao VARCHAR(500), IN p_InstrumentosPerdidos VARCHAR(500),
        IN p_Observacoes TEXT, IN p_IDAccount BIGINT)
BEGIN
    DECLARE v_N INT;
    DECLARE v_I INT DEFAULT 1;
    DECLARE v_D INT;
    IF NOT EXISTS (SELECT 1 FROM INF_Processos WHERE IDProcesso = p_IDProcesso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Processo inexistente.';
    END IF;
    UPDATE INF_ProcessosDecisoes SET Activo = 0 WHERE IDProcesso = p_IDProcesso AND Activo = 1;
    SET v_N = ExtractValue(p_XMLDecisoes, 'count(/ROOT/DS)');
    WHILE v_I <= v_N DO
        SET v_D = ExtractValue(p_XMLDecisoes, CONCAT('/ROOT/DS[', v_I, ']/D'));
        INSERT INTO INF_ProcessosDecisoes (IDProcesso, IDDecisao, DataDecisao, DataInicioDecisao, Inibido, Observacoes, IDAccount, DataRegisto)
        SELECT p_IDProcesso, d.IDDecisao, p_DataDecisao, IF(d.Inibicao = 1, p_DataInibicao, NULL), d.Inibicao, p_Observacoes, p_IDAccount, NOW()
        FROM INF_Decisoes d WHERE d.IDDecisao = v_D;
        IF ROW_COUNT() = 0 THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Decisão inexistente.';
        END IF;
        SET v_I = v_I + 1;
    END WHILE;
    UPDATE INF_Processos p
    SET p.DataDecisao = p_DataDecisao, p.DataInibicao = p_DataInibicao, p.OutraDecisao = p_OutraDecisao,
        p.InstrumentosPerdidos = p_InstrumentosPerdidos, p.Observacoes = p_Observacoes, p.IDAccount = p_IDAccount,
        p.Inibido = (p_DataInibicao IS NOT NULL OR EXISTS (SELECT 1 FROM INF_ProcessosDecisoes pd
                     WHERE pd.IDProcesso = p_IDProcesso AND pd.Activo = 1 AND pd.Inibido = 1)),
        p.IDEstado = IFNULL((SELECT MIN(es.IDEstado) FROM INF_EstadosProcesso es
                             WHERE es.IDTipoProcesso = p.IDTipoProcesso AND es.Fechado = 1
                               AND EXISTS (SELECT 1 FROM INF_ProcessosDecisoes pd JOIN INF_Decisoes d ON d.IDDecisao = pd.IDDecisao
                                           WHERE pd.IDProcesso = p_IDProcesso AND pd.Activo = 1 AND d.Categoria = 'Final')), p.IDEstado),
        p.DataEstado = NOW()
    WHERE p.IDProcesso = p_IDProcesso;
END //

-- O infractor está inibido de caçar: pelo processo ou por uma decisão activa ainda em vigor.
DROP PROCEDURE IF EXISTS INF_ProcessoVerificaInibicao //
CREATE PROCEDURE INF_ProcessoVerificaInibicao(IN p_IDProcesso BIGINT)
BEGIN
    SELECT (p.Inibido = 1 OR EXISTS (SELECT 1 FROM INF_ProcessosDecisoes pd
                                     WHERE pd.IDProcesso = p.IDProcesso AND pd.Activo = 1 AND pd.Inibido = 1
                                       AND (pd.DataFimDecisao IS NULL OR pd.DataFimDecisao >= CURDATE()))) AS Inibido
    FROM INF_Processos p WHERE p.IDProcesso = p_IDProcesso;
END //

-- Suspensão provisória do processo: só com uma decisão de suspensão; o processo fica suspenso.
DROP PROCEDURE IF EXISTS INF_PCrime_GravaDadosSuspensao //
CREATE PROCEDURE INF_PCrime_GravaDadosSuspensao(IN p_IDProcesso BIGINT, IN p_IDDecisao INT, IN p_DataDecisao DATETIME,
        IN p_DataInicioDecisao DATETIME, IN p_DataFimDecisao DATETIME, IN p_Inibido TINYINT, IN p_Observacoes TEXT, IN p_LastUserID BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM INF_Decisoes WHERE IDDecisao = p_IDDecisao AND Suspensao = 1) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A decisão não é de suspensão do processo.';
    END IF;
    IF p_DataFimDecisao < p_DataInicioDecisao THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A data de fim é anterior à data de início.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM INF_Processos WHERE IDProcesso = p_IDProcesso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Processo inexistente.';
    END IF;
    UPDATE INF_ProcessosDecisoes SET Activo = 0 WHERE IDProcesso = p_IDProcesso AND Activo = 1;
    INSERT INTO INF_ProcessosDecisoes (IDProcesso, IDDecisao, DataDecisao, DataInicioDecisao, DataFimDecisao, Inibido, Observacoes, IDAccount, DataRegisto)
    VALUES (p_IDProcesso, p_IDDecisao, p_DataDecisao, p_DataInicioDecisao, p_DataFimDecisao, IFNULL(p_Inibido, 0), p_Observacoes, p_LastUserID, NOW());
    UPDATE INF_Processos p
    SET p.IDEstado = IFNULL((SELECT MIN(es.IDEstado) FROM INF_EstadosProcesso es
                             WHERE es.IDTipoProcesso = p.IDTipoProcesso AND es.Descricao LIKE 'Suspens%'), p.IDEstado),
        p.DataEstado = NOW(), p.IDAccount = p_LastUserID
    WHERE p.IDProcesso = p_IDProcesso;
END //

DROP PROCEDURE IF EXISTS INF_CarregaEstadoProcesso //
CREATE PROCEDURE INF_CarregaEstadoProcesso(IN p_IDTipoProcesso INT)
BEGIN
    SELECT IDEstado, IDTipoProcesso, Descricao, Fechado
    FROM INF_EstadosProcesso
    WHERE p_IDTipoProcesso IS NULL OR IDTipoProcesso = p_IDTipoProcesso
    ORDER BY IDTipoProcesso, IDEstado;
END //

-- Material apreendido: recepção (R) e encaminhamento (E).
DROP PROCEDURE IF EXISTS INF_PC_RecepcaoMaterial_Save //
CREATE PROCEDURE INF_PC_RecepcaoMaterial_Save(IN p_IDProcesso BIGINT, IN p_Data DATETIME, IN p_Descricao TEXT, IN p_IDAccount BIGINT)
BEGIN
    INSERT INTO INF_ProcessosMaterial (IDProcesso, Tipo, Data, Descricao, IDAccount, DataRegisto)
    VALUES (p_IDProcesso, 'R', IFNULL(p_Data, NOW()), p_Descricao, p_IDAccount, NOW());
END //

DROP PROCEDURE IF EXISTS INF_PC_RecepcaoMaterial_Load //
CREATE PROCEDURE INF_PC_RecepcaoMaterial_Load(IN p_IDProcesso BIGINT)
BEGIN
    SELECT IDMaterial, IDProcesso, Data, Descricao FROM INF_ProcessosMaterial
    WHERE IDProcesso = p_IDProcesso AND Tipo = 'R' ORDER BY Data, IDMaterial;
END //

DROP PROCEDURE IF EXISTS INF_PC_EncaminhamentoMaterial_Save //
CREATE PROCEDURE INF_PC_EncaminhamentoMaterial_Save(IN p_IDProcesso BIGINT, IN p_Data DATETIME, IN p_Descricao TEXT, IN p_IDAccount BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM INF_ProcessosMaterial WHERE IDProcesso = p_IDProcesso AND Tipo = 'R') THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Não há material recebido neste processo.';
    END IF;
    INSERT INTO INF_ProcessosMaterial (IDProcesso, Tipo, Data, Descricao, IDAccount, DataRegisto)
    VALUES (p_IDProcesso, 'E', IFNULL(p_Data, NOW()), p_Descricao, p_IDAccount, NOW());
END //

DROP PROCEDURE IF EXISTS INF_PC_EncaminhamentoMaterial_Load //
CREATE PROCEDURE INF_PC_EncaminhamentoMaterial_Load(IN p_IDProcesso BIGINT)
BEGIN
    SELECT IDMaterial, IDProcesso, Data, Descricao FROM INF_ProcessosMaterial
    WHERE IDProcesso = p_IDProcesso AND Tipo = 'E' ORDER BY Data, IDMaterial;
END //

-- Descrições dos factos: <ROOT><DS><T>tipo de infracção</T><D>texto</D></DS>...</ROOT>; substituem as anteriores.
DROP PROCEDURE IF EXISTS INF_AutoGravaDescricoes //
CREATE PROCEDURE INF_AutoGravaDescricoes(IN p_IDProcesso BIGINT, IN p_XMLDescricoes LONGTEXT, IN p_IDAccount BIGINT)
BEGIN
    DECLARE v_N INT;
    DECLARE v_I INT DEFAULT 1;
    IF NOT EXISTS (SELECT 1 FROM INF_Processos WHERE IDProcesso = p_IDProcesso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Processo inexistente.';
    END IF;
    DELETE FROM INF_ProcessosDescricoes WHERE IDProcesso = p_IDProcesso;
    SET v_N = ExtractValue(p_XMLDescricoes, 'count(/ROOT/DS)');
    WHILE v_I <= v_N DO
        INSERT INTO INF_ProcessosDescricoes (IDProcesso, IDTipoInfraccao, Descricao, IDAccount, DataAlteracao)
        VALUES (p_IDProcesso, ExtractValue(p_XMLDescricoes, CONCAT('/ROOT/DS[', v_I, ']/T')),
                ExtractValue(p_XMLDescricoes, CONCAT('/ROOT/DS[', v_I, ']/D')), p_IDAccount, NOW());
        SET v_I = v_I + 1;
    END WHILE;
END //

DROP PROCEDURE IF EXISTS INF_AutoGetDescricoesInfraccao //
CREATE PROCEDURE INF_AutoGetDescricoesInfraccao(IN p_IDProcesso BIGINT)
BEGIN
    SELECT d.IDTipoInfraccao, ti.Texto AS TipoInfraccao, d.Descricao
    FROM INF_ProcessosDescricoes d LEFT JOIN DropDowns ti ON ti.TipoDados = 36 AND ti.ID = d.IDTipoInfraccao
    WHERE d.IDProcesso = p_IDProcesso
    ORDER BY d.IDTipoInfraccao;
END //

-- Seguradoras: TipoAccao 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar.
DROP PROCEDURE IF EXISTS REP_GerirSeguradoras //
CREATE PROCEDURE REP_GerirSeguradoras(IN p_TipoAccao INT, IN p_IDSeguradora INT, IN p_Descricao VARCHAR(200), IN p_LastUserID BIGINT)
BEGIN
    IF p_TipoAccao = 1 THEN
        SELECT IDSeguradora, Descricao, Estado FROM Seguradoras ORDER BY Descricao;
    ELSEIF p_TipoAccao = 2 THEN
        IF EXISTS (SELECT 1 FROM Seguradoras WHERE Descricao = p_Descricao) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Já existe uma seguradora com essa descrição.';
        END IF;
        INSERT INTO Seguradoras (Descricao, LastUserID, DataAlteracao) VALUES (p_Descricao, p_LastUserID, NOW());
    ELSEIF p_TipoAccao = 3 THEN
        UPDATE Seguradoras SET Descricao = p_Descricao, LastUserID = p_LastUserID, DataAlteracao = NOW()
        WHERE IDSeguradora = p_IDSeguradora;
    ELSEIF p_TipoAccao = 4 THEN
        DELETE FROM Seguradoras WHERE IDSeguradora = p_IDSeguradora;
    ELSE
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'TipoAccao desconhecido: 1 consultar, 2 adicionar, 3 actualizar, 4 eliminar.';
    END IF;
END //

-- Pesquisa de entidades (arguidos) por nome, documento, NIF ou número de carta.
DROP PROCEDURE IF EXISTS INF_PesquisaEntidades //
CREATE PROCEDURE INF_PesquisaEntidades(IN p_nome VARCHAR(200), IN p_tipoDoc INT, IN p_nDocDI VARCHAR(30),
                                       IN p_nContribuinte VARCHAR(20), IN p_nCarta VARCHAR(20))
BEGIN
    SELECT DISTINCT e.IDEntidade, e.NomeEntidade, e.NContribuinte, d.Descricao AS DocumentoIdentificacao, e.NDocDI,
           e.DtNascimento, e.LocalidadeP,
           (SELECT MAX(cc.NCarta) FROM CartasCacador cc WHERE cc.IDEntidade = e.IDEntidade) AS NCarta
    FROM Entidades e
    LEFT JOIN DocumentosIdentificacao d ON d.IDDI = e.IDDI
    WHERE e.Eliminado = 0
      AND (p_nome IS NULL OR e.NomeEntidade LIKE CONCAT('%', p_nome, '%'))
      AND (p_tipoDoc IS NULL OR e.IDDI = p_tipoDoc)
      AND (p_nDocDI IS NULL OR e.NDocDI = p_nDocDI)
      AND (p_nContribuinte IS NULL OR e.NContribuinte = p_nContribuinte)
      AND (p_nCarta IS NULL OR EXISTS (SELECT 1 FROM CartasCacador c WHERE c.IDEntidade = e.IDEntidade AND c.NCarta = p_nCarta))
    ORDER BY e.NomeEntidade;
END //

-- Processos registados (InfraccoesFactory.PesquisaAutos), com datas em dd/mm/aaaa.
DROP PROCEDURE IF EXISTS INF_PesquisaAutos //
CREATE PROCEDURE INF_PesquisaAutos()
BEGIN
    SELECT p.IDProcesso, CAST(p.NumProcesso AS CHAR) AS NProcesso, DATE_FORMAT(a.DataAuto, '%d/%m/%Y') AS dtOcorrencia,
           c.Descricao AS concelho, ti.Texto AS tipoInfraccao, tp.Texto AS tipoProcesso, es.Descricao AS situacao,
           DATE_FORMAT(p.DataEstado, '%d/%m/%Y') AS dtSituacao
    FROM INF_Processos p
    JOIN INF_Autos a ON a.IDAuto = p.IDAuto
    JOIN INF_EstadosProcesso es ON es.IDEstado = p.IDEstado
    LEFT JOIN DivisaoAdministrativa c ON c.IDDivisaoAdministrativa = a.IDConcelho
    LEFT JOIN DropDowns ti ON ti.TipoDados = 36 AND ti.ID = a.IDTipoInfraccao
    LEFT JOIN DropDowns tp ON tp.TipoDados = 35 AND tp.ID = p.IDTipoProcesso
    ORDER BY p.NumProcesso DESC;
END //

DELIMITER ;
