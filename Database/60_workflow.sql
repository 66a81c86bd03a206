-- Procedimentos de workflow e tickets.
USE inscricoes;
SET NAMES utf8mb4 COLLATE utf8mb4_unicode_ci;

DELIMITER //

-- Valor de um nó/atributo XML (ExtractValue), com as entidades XML desfeitas; vazio dá NULL.
DROP FUNCTION IF EXISTS WF_XmlValor //
CREATE FUNCTION WF_XmlValor(p_XML LONGTEXT, p_Caminho VARCHAR(300)) RETURNS VARCHAR(1000)
DETERMINISTIC
BEGIN
    DECLARE v VARCHAR(1000) DEFAULT ExtractValue(p_XML, p_Caminho);
    IF v = '' THEN RETURN NULL; END IF;
    RETURN REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(v, '&lt;', '<'), '&gt;', '>'), '&quot;', '"'), '&apos;', ''''), '&amp;', '&');
END //

-- =============================================================================================
-- Tipos de entidade, pedidos, transições, anexos, histórico, permissões
-- =============================================================================================

-- Abre um pedido para a entidade no passo inicial do processo do tipo de entidade (por descrição
-- ou por id) e devolve o IDPedido.
DROP PROCEDURE IF EXISTS WF_AttachToProcess //
CREATE PROCEDURE WF_AttachToProcess(IN p_EntityID BIGINT, IN p_DescTipoEntidade VARCHAR(200),
                                    IN p_idTipoEntidade INT, IN p_IDAccount BIGINT)
BEGIN
    DECLARE v_IDTipo INT;
    DECLARE v_IDProcesso INT;
    DECLARE v_IDPasso INT;
    DECLARE v_IDPedido BIGINT;

    SELECT t.IDTipoEntidade, t.IDProcesso INTO v_IDTipo, v_IDProcesso
    FROM WFTipoEntidade t
    WHERE (p_idTipoEntidade IS NOT NULL AND t.IDTipoEntidade = p_idTipoEntidade)
       OR (p_idTipoEntidade IS NULL AND t.Descricao = p_DescTipoEntidade)
    LIMIT 1;
    IF v_IDTipo IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Tipo de entidade inexistente.';
    END IF;

    SELECT ps.IDPasso INTO v_IDPasso
    FROM WFPasso ps JOIN WFProcesso pr ON pr.IDProcesso = ps.IDProcesso
    WHERE ps.IDProcesso = v_IDProcesso AND ps.Inicial = 1 AND ps.Activo = 1 AND pr.Activo = 1
    LIMIT 1;
    IF v_IDPasso IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '200 O processo não está activo ou não tem passo inicial.';
    END IF;

    INSERT INTO WFPedido (IDTipoEntidade, IDEntidade, IDProcesso, IDPassoActual, DataPasso, IDAccountCriacao, DataCriacao)
    VALUES (v_IDTipo, p_EntityID, v_IDProcesso, v_IDPasso, NOW(), p_IDAccount, NOW());
    SET v_IDPedido = LAST_INSERT_ID();
    UPDATE WFPedido SET NumTicket = CONCAT(YEAR(NOW()), '/', LPAD(v_IDPedido, 6, '0')) WHERE IDPedido = v_IDPedido;
    INSERT INTO WFPedidoHistorico (IDPedido, IDPassoDe, IDPassoPara, IDAccount, Data)
    VALUES (v_IDPedido, NULL, v_IDPasso, p_IDAccount, NOW());

    SELECT v_IDPedido AS IDPedido;
END //

-- Cria (sem IDTipoEntidade, devolve o id) ou altera um tipo de entidade; o processo vem por id ou
-- por descrição.
DROP PROCEDURE IF EXISTS WF_TipoEntidade_Save //
CREATE PROCEDURE WF_TipoEntidade_Save(IN p_IDTipoEntidade INT, IN p_Descricao VARCHAR(200), IN p_SPSelect VARCHAR(200),
                                      IN p_IDProcesso INT, IN p_DescricaoProcesso VARCHAR(200), IN p_IDAccount BIGINT)
BEGIN
    DECLARE v_IDProcesso INT;

    SELECT IDProcesso INTO v_IDProcesso FROM WFProcesso
    WHERE (p_IDProcesso IS NOT NULL AND IDProcesso = p_IDProcesso)
       OR (p_IDProcesso IS NULL AND Descricao = p_DescricaoProcesso)
    LIMIT 1;
    IF v_IDProcesso IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Processo inexistente.';
    END IF;
    IF EXISTS (SELECT 1 FROM WFTipoEntidade WHERE Descricao = p_Descricao
               AND (p_IDTipoEntidade IS NULL OR IDTipoEntidade <> p_IDTipoEntidade)) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '200 Já existe um tipo de entidade com esta descrição.';
    END IF;

    IF p_IDTipoEntidade IS NULL THEN
        INSERT INTO WFTipoEntidade (Descricao, SPSelect, IDProcesso, IDAccount, DataAlteracao)
        VALUES (p_Descricao, p_SPSelect, v_IDProcesso, p_IDAccount, NOW());
        SELECT LAST_INSERT_ID() AS IDTipoEntidade;
    ELSE
        UPDATE WFTipoEntidade
        SET Descricao = p_Descricao, SPSelect = p_SPSelect, IDProcesso = v_IDProcesso, IDAccount = p_IDAccount, DataAlteracao = NOW()
        WHERE IDTipoEntidade = p_IDTipoEntidade;
    END IF;
END //

DROP PROCEDURE IF EXISTS WF_TipoEntidade_Delete //
CREATE PROCEDURE WF_TipoEntidade_Delete(IN p_IDTipoEntidade INT)
BEGIN
    IF EXISTS (SELECT 1 FROM WFPedido WHERE IDTipoEntidade = p_IDTipoEntidade) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 O tipo de entidade tem pedidos.';
    END IF;
    DELETE FROM WFTipoEntidade WHERE IDTipoEntidade = p_IDTipoEntidade;
END //

DROP PROCEDURE IF EXISTS WF_TipoEntidade_Select //
CREATE PROCEDURE WF_TipoEntidade_Select(IN p_IDTipoEntidade INT)
BEGIN
    SELECT t.IDTipoEntidade, t.Descricao, t.SPSelect, t.IDProcesso, p.Descricao AS DescricaoProcesso, t.IDAccount, t.DataAlteracao
    FROM WFTipoEntidade t JOIN WFProcesso p ON p.IDProcesso = t.IDProcesso
    WHERE p_IDTipoEntidade IS NULL OR t.IDTipoEntidade = p_IDTipoEntidade
    ORDER BY t.Descricao;
END //

-- Passa o pedido do passo actual para IDPassoPara por uma transição activa.
DROP PROCEDURE IF EXISTS Transicao_Perform //
CREATE PROCEDURE Transicao_Perform(IN p_IDPedido BIGINT, IN p_IDPassoPara INT, IN p_IDAccount BIGINT)
BEGIN
    DECLARE v_IDPassoDe INT;

    SELECT IDPassoActual INTO v_IDPassoDe FROM WFPedido WHERE IDPedido = p_IDPedido;
    IF v_IDPassoDe IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Pedido inexistente.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM WFTransicao WHERE IDPassoDe = v_IDPassoDe AND IDPassoPara = p_IDPassoPara AND Activo = 1) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '200 Não existe transição activa do passo actual para o passo indicado.';
    END IF;

    UPDATE WFPedido SET IDPassoActual = p_IDPassoPara, DataPasso = NOW() WHERE IDPedido = p_IDPedido;
    INSERT INTO WFPedidoHistorico (IDPedido, IDPassoDe, IDPassoPara, IDAccount, Data)
    VALUES (p_IDPedido, v_IDPassoDe, p_IDPassoPara, p_IDAccount, NOW());
END //

-- Muda o estado (passo) de um ticket, que tem de estar em IDPassoDe.
DROP PROCEDURE IF EXISTS WF_AlteraEstadoDoTicket //
CREATE PROCEDURE WF_AlteraEstadoDoTicket(IN p_IDTicket BIGINT, IN p_IDPassoDe INT, IN p_IDPassoPara INT, IN p_IDAccount BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WFPedido WHERE IDPedido = p_IDTicket AND IDPassoActual = p_IDPassoDe) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 O ticket não existe ou não está no passo de origem.';
    END IF;
    CALL Transicao_Perform(p_IDTicket, p_IDPassoPara, p_IDAccount);
END //

-- Acções de código (métodos de WFAccoes.Accoes) de uma transição.
DROP PROCEDURE IF EXISTS WF_AccoesUtilizador_Get //
CREATE PROCEDURE WF_AccoesUtilizador_Get(IN p_IDPassoDe INT, IN p_IDPassoPara INT)
BEGIN
    SELECT a.IDAccao, a.Descricao AS DescAccao, a.SPName
    FROM WFAccaoTransicao at JOIN WFAccao a ON a.IDAccao = at.IDAccao
    WHERE at.IDPassoDe = p_IDPassoDe AND at.IDPassoPara = p_IDPassoPara AND a.Utilizador = 1
    ORDER BY a.IDAccao;
END //

DROP PROCEDURE IF EXISTS WF_Pedido_GetIDPassoActual //
CREATE PROCEDURE WF_Pedido_GetIDPassoActual(IN p_IDPedido BIGINT)
BEGIN
    SELECT IDPassoActual FROM WFPedido WHERE IDPedido = p_IDPedido;
END //

DROP PROCEDURE IF EXISTS WF_Pedido_GetSituacaoPedido //
CREATE PROCEDURE WF_Pedido_GetSituacaoPedido(IN p_IDPedido BIGINT)
BEGIN
    SELECT p.IDPedido, p.IDPassoActual, ps.Descricao AS Passo, p.DataPasso
    FROM WFPedido p JOIN WFPasso ps ON ps.IDPasso = p.IDPassoActual
    WHERE p.IDPedido = p_IDPedido;
END //

DROP PROCEDURE IF EXISTS WF_GetUrlPasso //
CREATE PROCEDURE WF_GetUrlPasso(IN p_IDPedido BIGINT)
BEGIN
    SELECT ps.Url, ps.UrlParams
    FROM WFPedido p JOIN WFPasso ps ON ps.IDPasso = p.IDPassoActual
    WHERE p.IDPedido = p_IDPedido;
END //

DROP PROCEDURE IF EXISTS WF_Pedido_GetHistorico //
CREATE PROCEDURE WF_Pedido_GetHistorico(IN p_IDPedido BIGINT)
BEGIN
    SELECT h.IDHistorico, h.IDPedido, h.IDPassoDe, pd.Descricao AS PassoDe, h.IDPassoPara, pp.Descricao AS PassoPara,
           h.IDAccount, a.Description AS Utilizador, h.Data
    FROM WFPedidoHistorico h
    LEFT JOIN WFPasso pd ON pd.IDPasso = h.IDPassoDe
    JOIN WFPasso pp ON pp.IDPasso = h.IDPassoPara
    LEFT JOIN AdminAccount a ON a.IDAccount = h.IDAccount
    WHERE h.IDPedido = p_IDPedido
    ORDER BY h.Data, h.IDHistorico;
END //

-- Permissões do utilizador (directas ou pelos seus grupos) no passo actual do pedido.
DROP PROCEDURE IF EXISTS WF_GetPermissoesUserPorPasso //
CREATE PROCEDURE WF_GetPermissoesUserPorPasso(IN p_IDPedido BIGINT, IN p_IDAccount BIGINT)
BEGIN
    SELECT p.IDPedido, p.IDPassoActual,
           IFNULL(MAX(pp.Ler), 0) AS Ler, IFNULL(MAX(pp.Escrever), 0) AS Escrever
    FROM WFPedido p
    LEFT JOIN WFPassoPermissao pp ON pp.IDPasso = p.IDPassoActual
         AND (pp.IDAccount = p_IDAccount
              OR pp.IDAccount IN (SELECT IDGroup FROM AdminAccountGroup WHERE IDAccount = p_IDAccount))
    WHERE p.IDPedido = p_IDPedido
    GROUP BY p.IDPedido, p.IDPassoActual;
END //

-- Controlos dos passos por onde o pedido passou, pela ordem da primeira passagem.
DROP PROCEDURE IF EXISTS WF_PedidoGetHistoricoControlos //
CREATE PROCEDURE WF_PedidoGetHistoricoControlos(IN p_IDPedido BIGINT)
BEGIN
    SELECT ps.Ctrl
    FROM WFPedidoHistorico h JOIN WFPasso ps ON ps.IDPasso = h.IDPassoPara
    WHERE h.IDPedido = p_IDPedido AND ps.Ctrl IS NOT NULL
    GROUP BY ps.Ctrl
    ORDER BY MIN(h.IDHistorico);
END //

DROP PROCEDURE IF EXISTS WF_GetUserAtribuicao //
CREATE PROCEDURE WF_GetUserAtribuicao(IN p_IDPedido BIGINT)
BEGIN
    SELECT p.IDAccountAtribuicao, a.Description AS UserAtribuicao
    FROM WFPedido p LEFT JOIN AdminAccount a ON a.IDAccount = p.IDAccountAtribuicao
    WHERE p.IDPedido = p_IDPedido;
END //

DROP PROCEDURE IF EXISTS WF_Pedido_DevolveAnexos //
CREATE PROCEDURE WF_Pedido_DevolveAnexos(IN p_IDPedido BIGINT)
BEGIN
    SELECT IDFicheiro, NomeFicheiro, Descricao, Bytes, Data, IDAccount
    FROM WFPedidoAnexo WHERE IDPedido = p_IDPedido ORDER BY IDFicheiro;
END //

DROP PROCEDURE IF EXISTS WF_Pedido_DevolveFicheiroAnexo //
CREATE PROCEDURE WF_Pedido_DevolveFicheiroAnexo(IN p_IDAnexo BIGINT)
BEGIN
    SELECT IDFicheiro, NomeFicheiro, Ficheiro FROM WFPedidoAnexo WHERE IDFicheiro = p_IDAnexo;
END //

DROP PROCEDURE IF EXISTS WF_PedidoAnexaFicheiro //
CREATE PROCEDURE WF_PedidoAnexaFicheiro(IN p_IDPedido BIGINT, IN p_NomeFicheiro VARCHAR(300), IN p_Bytes DOUBLE,
                                        IN p_Ficheiro LONGBLOB, IN p_Descricao VARCHAR(300), IN p_IDAccount BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WFPedido WHERE IDPedido = p_IDPedido) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Pedido inexistente.';
    END IF;
    INSERT INTO WFPedidoAnexo (IDPedido, NomeFicheiro, Descricao, Bytes, Ficheiro, IDAccount, Data)
    VALUES (p_IDPedido, p_NomeFicheiro, p_Descricao, IFNULL(p_Bytes, LENGTH(p_Ficheiro)), p_Ficheiro, p_IDAccount, NOW());
END //

DROP PROCEDURE IF EXISTS WF_Pedido_RemoveAnexo //
CREATE PROCEDURE WF_Pedido_RemoveAnexo(IN p_IDAnexo BIGINT)
BEGIN
    DELETE FROM WFPedidoAnexo WHERE IDFicheiro = p_IDAnexo;
END //

-- Encaminhamento das condições de uma transição (origem + resposta), com as descrições.
DROP PROCEDURE IF EXISTS WF_GetCondicoesTransicao //
CREATE PROCEDURE WF_GetCondicoesTransicao(IN p_IDPassoDe INT, IN p_Resposta VARCHAR(200))
BEGIN
    SELECT r.IDRota, r.IDPassoDe, r.Resposta, r.IDCondicao, c.Descricao AS DescCondicao, c.SPName, c.Ctrl,
           r.Sucesso, r.IDCondicaoNext, r.IDPassoPara, ps.Descricao AS DescPassoPara
    FROM WFCondicaoTransicao r
    JOIN WFCondicao c ON c.IDCondicao = r.IDCondicao
    LEFT JOIN WFPasso ps ON ps.IDPasso = r.IDPassoPara
    WHERE r.IDPassoDe = p_IDPassoDe AND r.Resposta <=> p_Resposta
    ORDER BY r.IDRota;
END //

-- Tira a condição da transição IDPassoDe -> IDPassoPara (as linhas de encaminhamento da resposta
-- dessa transição e a primeira condição da transição).
DROP PROCEDURE IF EXISTS WF_EliminaCondicaoTransicao //
CREATE PROCEDURE WF_EliminaCondicaoTransicao(IN p_IDPassoDe INT, IN p_IDPassoPara INT, IN p_IDCondicao INT)
BEGIN
    DELETE r FROM WFCondicaoTransicao r
    JOIN WFTransicao t ON t.IDPassoDe = r.IDPassoDe AND t.Resposta <=> r.Resposta
    WHERE t.IDPassoDe = p_IDPassoDe AND t.IDPassoPara = p_IDPassoPara
      AND (r.IDCondicao = p_IDCondicao OR r.IDCondicaoNext = p_IDCondicao);
    UPDATE WFTransicao SET IDCondicao = NULL
    WHERE IDPassoDe = p_IDPassoDe AND IDPassoPara = p_IDPassoPara AND IDCondicao = p_IDCondicao;
END //

-- =============================================================================================
-- Definição de processos, passos, timeouts, transições, acções, condições, trabalhos
-- =============================================================================================

DROP PROCEDURE IF EXISTS WF_GetProcessos //
CREATE PROCEDURE WF_GetProcessos()
BEGIN
    SELECT IDProcesso, Descricao, KeyProcesso, Activo FROM WFProcesso ORDER BY Descricao;
END //

-- Cria (IDProcesso 0) ou altera um processo; 100: descrição repetida.
DROP PROCEDURE IF EXISTS WF_SaveProcesso //
CREATE PROCEDURE WF_SaveProcesso(IN p_IDProcesso INT, IN p_Descricao VARCHAR(200), IN p_Activo TINYINT(1), IN p_IDAccount BIGINT)
BEGIN
    IF EXISTS (SELECT 1 FROM WFProcesso WHERE Descricao = p_Descricao AND IDProcesso <> IFNULL(p_IDProcesso, 0)) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Já existe um processo com esta descrição.';
    END IF;
    IF IFNULL(p_IDProcesso, 0) <= 0 THEN
        INSERT INTO WFProcesso (Descricao, Activo, IDAccount, DataAlteracao) VALUES (p_Descricao, IFNULL(p_Activo, 1), p_IDAccount, NOW());
    ELSE
        UPDATE WFProcesso SET Descricao = p_Descricao, Activo = IFNULL(p_Activo, Activo), IDAccount = p_IDAccount, DataAlteracao = NOW()
        WHERE IDProcesso = p_IDProcesso;
    END IF;
END //

-- Elimina o processo (passos, transições, tipos de entidade e pedidos terminados);
-- 100: há pedidos num passo que não é final.
DROP PROCEDURE IF EXISTS WF_DeleteProcesso //
CREATE PROCEDURE WF_DeleteProcesso(IN p_IDProcesso INT)
BEGIN
    IF EXISTS (SELECT 1 FROM WFPedido p JOIN WFPasso ps ON ps.IDPasso = p.IDPassoActual
               WHERE p.IDProcesso = p_IDProcesso AND ps.Final = 0) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 O processo tem pedidos por terminar.';
    END IF;
    DELETE FROM WFPedido WHERE IDProcesso = p_IDProcesso;
    DELETE FROM WFTipoEntidade WHERE IDProcesso = p_IDProcesso;
    DELETE FROM WFProcesso WHERE IDProcesso = p_IDProcesso;
END //

DROP PROCEDURE IF EXISTS GetIDProcesso //
CREATE PROCEDURE GetIDProcesso(IN p_KeyProcesso VARCHAR(100))
BEGIN
    SELECT IDProcesso FROM WFProcesso WHERE KeyProcesso = p_KeyProcesso;
END //

-- Configuração completa de um processo: processo, passos, transições, acções das transições,
-- encaminhamento das condições e tipos de entidade.
DROP PROCEDURE IF EXISTS WF_GetConfigProcesso //
CREATE PROCEDURE WF_GetConfigProcesso(IN p_IDProcesso INT)
BEGIN
    SELECT IDProcesso, Descricao, KeyProcesso, Activo FROM WFProcesso WHERE IDProcesso = p_IDProcesso;
    SELECT ps.IDPasso, ps.Descricao, ps.Pergunta, ps.Inicial, ps.Final, ps.Activo, ps.Url, ps.UrlParams, ps.Ctrl,
           t.TimeoutMins, t.IDPassoTimeout
    FROM WFPasso ps LEFT JOIN WFPassoTimeout t ON t.IDPasso = ps.IDPasso
    WHERE ps.IDProcesso = p_IDProcesso ORDER BY ps.IDPasso;
    SELECT t.IDPassoDe, t.IDPassoPara, t.Resposta, t.Activo, t.IDCondicao
    FROM WFTransicao t JOIN WFPasso ps ON ps.IDPasso = t.IDPassoDe
    WHERE ps.IDProcesso = p_IDProcesso ORDER BY t.IDPassoDe, t.IDPassoPara;
    SELECT at.IDPassoDe, at.IDPassoPara, a.IDAccao, a.Descricao AS DescAccao, a.SPName, a.Utilizador
    FROM WFAccaoTransicao at JOIN WFAccao a ON a.IDAccao = at.IDAccao JOIN WFPasso ps ON ps.IDPasso = at.IDPassoDe
    WHERE ps.IDProcesso = p_IDProcesso ORDER BY at.IDPassoDe, at.IDPassoPara, a.IDAccao;
    SELECT r.IDPassoDe, r.Resposta, r.IDCondicao, r.Sucesso, r.IDCondicaoNext, r.IDPassoPara
    FROM WFCondicaoTransicao r JOIN WFPasso ps ON ps.IDPasso = r.IDPassoDe
    WHERE ps.IDProcesso = p_IDProcesso ORDER BY r.IDRota;
    SELECT IDTipoEntidade, Descricao, SPSelect FROM WFTipoEntidade WHERE IDProcesso = p_IDProcesso ORDER BY Descricao;
END //

-- Passos de um processo (as colunas que BS_Passo/BS_Processo lêem); 100: processo inexistente.
DROP PROCEDURE IF EXISTS WF_GetPassosFromProcesso //
CREATE PROCEDURE WF_GetPassosFromProcesso(IN p_IDProcesso INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WFProcesso WHERE IDProcesso = p_IDProcesso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Processo inexistente.';
    END IF;
    SELECT ps.IDPasso, ps.IDProcesso, ps.Descricao, ps.Pergunta, ps.Inicial, ps.Final, ps.Activo, t.TimeoutMins, t.IDPassoTimeout
    FROM WFPasso ps LEFT JOIN WFPassoTimeout t ON t.IDPasso = ps.IDPasso
    WHERE ps.IDProcesso = p_IDProcesso ORDER BY ps.Inicial DESC, ps.Final, ps.IDPasso;
END //

-- Passos do processo para onde ainda não há transição a partir de IDPassoDe (sem ele próprio).
DROP PROCEDURE IF EXISTS WF_GetPassosFromProcessoAndPassoDe //
CREATE PROCEDURE WF_GetPassosFromProcessoAndPassoDe(IN p_IDProcesso INT, IN p_IDPassoDe INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WFProcesso WHERE IDProcesso = p_IDProcesso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Processo inexistente.';
    END IF;
    SELECT ps.IDPasso, ps.IDProcesso, ps.Descricao, ps.Pergunta, ps.Inicial, ps.Final, ps.Activo, t.TimeoutMins, t.IDPassoTimeout
    FROM WFPasso ps LEFT JOIN WFPassoTimeout t ON t.IDPasso = ps.IDPasso
    WHERE ps.IDProcesso = p_IDProcesso AND ps.IDPasso <> p_IDPassoDe
      AND NOT EXISTS (SELECT 1 FROM WFTransicao tr WHERE tr.IDPassoDe = p_IDPassoDe AND tr.IDPassoPara = ps.IDPasso)
    ORDER BY ps.IDPasso;
END //

-- Cria (IDPasso 0) ou altera um passo; 100: descrição repetida no processo; 200: o processo só
-- pode ter um passo inicial. Sem @TimeoutMinutos o passo fica sem timeout.
DROP PROCEDURE IF EXISTS WF_AddPassoToProcesso //
CREATE PROCEDURE WF_AddPassoToProcesso(IN p_IDProcesso INT, IN p_IDPasso INT, IN p_Inicial TINYINT(1), IN p_Activo TINYINT(1),
                                       IN p_Descricao VARCHAR(200), IN p_Final TINYINT(1), IN p_Pergunta VARCHAR(500),
                                       IN p_TimeoutMinutos BIGINT, IN p_IDPassoTimeout INT)
BEGIN
    DECLARE v_IDPasso INT DEFAULT IFNULL(p_IDPasso, 0);

    IF NOT EXISTS (SELECT 1 FROM WFProcesso WHERE IDProcesso = p_IDProcesso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '300 Processo inexistente.';
    END IF;
    IF EXISTS (SELECT 1 FROM WFPasso WHERE IDProcesso = p_IDProcesso AND Descricao = p_Descricao AND IDPasso <> v_IDPasso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Já existe um passo com esta descrição no processo.';
    END IF;
    IF p_Inicial = 1 AND EXISTS (SELECT 1 FROM WFPasso WHERE IDProcesso = p_IDProcesso AND Inicial = 1 AND IDPasso <> v_IDPasso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '200 O processo só pode ter um passo inicial.';
    END IF;

    IF v_IDPasso <= 0 THEN
        INSERT INTO WFPasso (IDProcesso, Descricao, Pergunta, Inicial, Final, Activo)
        VALUES (p_IDProcesso, p_Descricao, p_Pergunta, IFNULL(p_Inicial, 0), IFNULL(p_Final, 0), IFNULL(p_Activo, 1));
        SET v_IDPasso = LAST_INSERT_ID();
    ELSE
        UPDATE WFPasso SET Descricao = p_Descricao, Pergunta = p_Pergunta, Inicial = IFNULL(p_Inicial, 0),
                           Final = IFNULL(p_Final, 0), Activo = IFNULL(p_Activo, 1)
        WHERE IDPasso = v_IDPasso AND IDProcesso = p_IDProcesso;
    END IF;
    CALL WF_PassoSetTimeout(v_IDPasso, p_TimeoutMinutos, p_IDPassoTimeout);
END //

-- 100: passo inexistente; 200: tem pedidos; 300: tem transições; 400: é o passo inicial.
DROP PROCEDURE IF EXISTS WF_DeletePassoFromProcesso //
CREATE PROCEDURE WF_DeletePassoFromProcesso(IN p_IDPasso INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WFPasso WHERE IDPasso = p_IDPasso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Passo inexistente.';
    END IF;
    IF EXISTS (SELECT 1 FROM WFPedido WHERE IDPassoActual = p_IDPasso)
       OR EXISTS (SELECT 1 FROM WFPedidoHistorico WHERE IDPassoPara = p_IDPasso OR IDPassoDe = p_IDPasso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '200 O passo tem pedidos.';
    END IF;
    IF EXISTS (SELECT 1 FROM WFTransicao WHERE IDPassoDe = p_IDPasso OR IDPassoPara = p_IDPasso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '300 O passo tem transições.';
    END IF;
    IF EXISTS (SELECT 1 FROM WFPasso WHERE IDPasso = p_IDPasso AND Inicial = 1) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '400 O passo inicial não pode ser eliminado.';
    END IF;
    DELETE FROM WFPassoTimeout WHERE IDPassoTimeout = p_IDPasso;
    DELETE FROM WFPasso WHERE IDPasso = p_IDPasso;
END //

-- Define (com @Minutos) ou limpa (sem) o timeout de um passo; 100: passo inexistente.
DROP PROCEDURE IF EXISTS WF_PassoSetTimeout //
CREATE PROCEDURE WF_PassoSetTimeout(IN p_IDPasso INT, IN p_Minutos BIGINT, IN p_IDPassoTimeout INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WFPasso WHERE IDPasso = p_IDPasso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Passo inexistente.';
    END IF;
    IF p_Minutos IS NULL THEN
        DELETE FROM WFPassoTimeout WHERE IDPasso = p_IDPasso;
    ELSE
        INSERT INTO WFPassoTimeout (IDPasso, TimeoutMins, IDPassoTimeout) VALUES (p_IDPasso, p_Minutos, p_IDPassoTimeout)
        ON DUPLICATE KEY UPDATE TimeoutMins = p_Minutos, IDPassoTimeout = p_IDPassoTimeout;
    END IF;
END //

-- Passos não finais / de origem (com transições a partir deles) de um processo; 100: processo inexistente.
DROP PROCEDURE IF EXISTS WF_PassosNaoFinais //
CREATE PROCEDURE WF_PassosNaoFinais(IN p_IDProcesso INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WFProcesso WHERE IDProcesso = p_IDProcesso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Processo inexistente.';
    END IF;
    SELECT ps.IDPasso, ps.IDProcesso, ps.Descricao, ps.Pergunta, ps.Inicial, ps.Final, ps.Activo, t.TimeoutMins, t.IDPassoTimeout
    FROM WFPasso ps LEFT JOIN WFPassoTimeout t ON t.IDPasso = ps.IDPasso
    WHERE ps.IDProcesso = p_IDProcesso AND ps.Final = 0 ORDER BY ps.IDPasso;
END //

DROP PROCEDURE IF EXISTS WF_PassosOrigem //
CREATE PROCEDURE WF_PassosOrigem(IN p_IDProcesso INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WFProcesso WHERE IDProcesso = p_IDProcesso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Processo inexistente.';
    END IF;
    SELECT ps.IDPasso, ps.IDProcesso, ps.Descricao, ps.Pergunta, ps.Inicial, ps.Final, ps.Activo, t.TimeoutMins, t.IDPassoTimeout
    FROM WFPasso ps LEFT JOIN WFPassoTimeout t ON t.IDPasso = ps.IDPasso
    WHERE ps.IDProcesso = p_IDProcesso AND EXISTS (SELECT 1 FROM WFTransicao tr WHERE tr.IDPassoDe = ps.IDPasso)
    ORDER BY ps.IDPasso;
END //

-- Passos de destino das transições a partir de um passo; 100: passo inexistente.
DROP PROCEDURE IF EXISTS WF_PassosDestino //
CREATE PROCEDURE WF_PassosDestino(IN p_IDPassoOrigem INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WFPasso WHERE IDPasso = p_IDPassoOrigem) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Passo inexistente.';
    END IF;
    SELECT ps.IDPasso, ps.IDProcesso, ps.Descricao, ps.Pergunta, ps.Inicial, ps.Final, ps.Activo, t.TimeoutMins, t.IDPassoTimeout
    FROM WFTransicao tr JOIN WFPasso ps ON ps.IDPasso = tr.IDPassoPara
    LEFT JOIN WFPassoTimeout t ON t.IDPasso = ps.IDPasso
    WHERE tr.IDPassoDe = p_IDPassoOrigem ORDER BY ps.IDPasso;
END //

DROP PROCEDURE IF EXISTS WF_GetDescPasso //
CREATE PROCEDURE WF_GetDescPasso(IN p_IDPasso INT)
BEGIN
    SELECT Descricao FROM WFPasso WHERE IDPasso = p_IDPasso;
END //

-- Cria ou altera uma transição; 100: passo inexistente; 200: origem final; 300: passo de outro processo.
DROP PROCEDURE IF EXISTS WF_SaveTransicao //
CREATE PROCEDURE WF_SaveTransicao(IN p_IDProcesso INT, IN p_IDPassoDe INT, IN p_IDPassoPara INT, IN p_Activa TINYINT(1), IN p_Resposta VARCHAR(200))
BEGIN
    IF (SELECT COUNT(*) FROM WFPasso WHERE IDPasso IN (p_IDPassoDe, p_IDPassoPara)) < IF(p_IDPassoDe = p_IDPassoPara, 1, 2) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Passo inexistente.';
    END IF;
    IF EXISTS (SELECT 1 FROM WFPasso WHERE IDPasso = p_IDPassoDe AND Final = 1) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '200 O passo de origem é final.';
    END IF;
    IF EXISTS (SELECT 1 FROM WFPasso WHERE IDPasso IN (p_IDPassoDe, p_IDPassoPara) AND IDProcesso <> p_IDProcesso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '300 O passo não pertence ao processo.';
    END IF;
    INSERT INTO WFTransicao (IDPassoDe, IDPassoPara, Resposta, Activo) VALUES (p_IDPassoDe, p_IDPassoPara, p_Resposta, IFNULL(p_Activa, 1))
    ON DUPLICATE KEY UPDATE Resposta = p_Resposta, Activo = IFNULL(p_Activa, 1);
END //

-- 100: passo inexistente; 200: transição inexistente.
DROP PROCEDURE IF EXISTS WF_DeleteTransicao //
CREATE PROCEDURE WF_DeleteTransicao(IN p_IDPassoDe INT, IN p_IDPassoPara INT)
BEGIN
    DECLARE v_Resposta VARCHAR(200);
    IF (SELECT COUNT(*) FROM WFPasso WHERE IDPasso IN (p_IDPassoDe, p_IDPassoPara)) < IF(p_IDPassoDe = p_IDPassoPara, 1, 2) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Passo inexistente.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM WFTransicao WHERE IDPassoDe = p_IDPassoDe AND IDPassoPara = p_IDPassoPara) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '200 Transição inexistente.';
    END IF;
    SELECT Resposta INTO v_Resposta FROM WFTransicao WHERE IDPassoDe = p_IDPassoDe AND IDPassoPara = p_IDPassoPara;
    DELETE FROM WFCondicaoTransicao WHERE IDPassoDe = p_IDPassoDe AND Resposta <=> v_Resposta;
    DELETE FROM WFTransicao WHERE IDPassoDe = p_IDPassoDe AND IDPassoPara = p_IDPassoPara;
END //

DROP PROCEDURE IF EXISTS WF_GetTransicoes //
CREATE PROCEDURE WF_GetTransicoes(IN p_IDProcesso INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WFProcesso WHERE IDProcesso = p_IDProcesso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Processo inexistente.';
    END IF;
    SELECT t.IDPassoDe, pd.Descricao AS DescPassoDe, pd.Pergunta, t.IDPassoPara, pp.Descricao AS DescPassoPara,
           t.Resposta, t.Activo, t.IDCondicao, c.Descricao AS `Condition`
    FROM WFTransicao t
    JOIN WFPasso pd ON pd.IDPasso = t.IDPassoDe
    JOIN WFPasso pp ON pp.IDPasso = t.IDPassoPara
    LEFT JOIN WFCondicao c ON c.IDCondicao = t.IDCondicao
    WHERE pd.IDProcesso = p_IDProcesso
    ORDER BY t.IDPassoDe, t.IDPassoPara;
END //

DROP PROCEDURE IF EXISTS SavePassosAutoConfig //
CREATE PROCEDURE SavePassosAutoConfig(IN p_IDPassoDe INT, IN p_IDPassoPara INT, IN p_JobActive TINYINT(1), IN p_SPName VARCHAR(200), IN p_IDAccount BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WFTransicao WHERE IDPassoDe = p_IDPassoDe AND IDPassoPara = p_IDPassoPara) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '200 Transição inexistente.';
    END IF;
    INSERT INTO WFPassoAutoConfig (IDPassoDe, IDPassoPara, JobActive, SPName, IDAccount, DataAlteracao)
    VALUES (p_IDPassoDe, p_IDPassoPara, IFNULL(p_JobActive, 1), p_SPName, p_IDAccount, NOW())
    ON DUPLICATE KEY UPDATE JobActive = IFNULL(p_JobActive, 1), SPName = p_SPName, IDAccount = p_IDAccount, DataAlteracao = NOW();
END //

DROP PROCEDURE IF EXISTS DeletePassosAutoConfig //
CREATE PROCEDURE DeletePassosAutoConfig(IN p_IDPassoDe INT, IN p_IDPassoPara INT)
BEGIN
    DELETE FROM WFPassoAutoConfig WHERE IDPassoDe = p_IDPassoDe AND IDPassoPara = p_IDPassoPara;
END //

DROP PROCEDURE IF EXISTS GetPassosAutoConfig //
CREATE PROCEDURE GetPassosAutoConfig()
BEGIN
    SELECT a.IDPassoDe, pd.Descricao AS DescPassoDe, a.IDPassoPara, pp.Descricao AS DescPassoPara, pd.IDProcesso,
           pr.Descricao AS Processo, a.JobActive, a.SPName, a.IDAccount, a.DataAlteracao
    FROM WFPassoAutoConfig a
    JOIN WFPasso pd ON pd.IDPasso = a.IDPassoDe
    JOIN WFPasso pp ON pp.IDPasso = a.IDPassoPara
    JOIN WFProcesso pr ON pr.IDProcesso = pd.IDProcesso
    ORDER BY pr.Descricao, a.IDPassoDe, a.IDPassoPara;
END //

-- Acções ------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS WF_GetAccoes //
CREATE PROCEDURE WF_GetAccoes()
BEGIN
    SELECT IDAccao, Descricao AS DescAccao, SPName, Comentarios, Utilizador FROM WFAccao ORDER BY Descricao;
END //

-- Cria (IDAccao 0) ou altera; 100: descrição repetida.
DROP PROCEDURE IF EXISTS WF_SaveAccao //
CREATE PROCEDURE WF_SaveAccao(IN p_Comentarios VARCHAR(500), IN p_Descricao VARCHAR(200), IN p_IDAccao INT,
                              IN p_SPName VARCHAR(200), IN p_Utilizador TINYINT(1))
BEGIN
    IF EXISTS (SELECT 1 FROM WFAccao WHERE Descricao = p_Descricao AND IDAccao <> IFNULL(p_IDAccao, 0)) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Já existe uma acção com esta descrição.';
    END IF;
    IF IFNULL(p_IDAccao, 0) <= 0 THEN
        INSERT INTO WFAccao (Descricao, SPName, Comentarios, Utilizador) VALUES (p_Descricao, p_SPName, p_Comentarios, IFNULL(p_Utilizador, 0));
    ELSE
        UPDATE WFAccao SET Descricao = p_Descricao, SPName = p_SPName, Comentarios = p_Comentarios, Utilizador = IFNULL(p_Utilizador, 0)
        WHERE IDAccao = p_IDAccao;
    END IF;
END //

-- 100: acção inexistente; 200: está associada a transições.
DROP PROCEDURE IF EXISTS WF_DeleteAccao //
CREATE PROCEDURE WF_DeleteAccao(IN p_IDAccao INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WFAccao WHERE IDAccao = p_IDAccao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Acção inexistente.';
    END IF;
    IF EXISTS (SELECT 1 FROM WFAccaoTransicao WHERE IDAccao = p_IDAccao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '200 A acção está associada a transições.';
    END IF;
    DELETE FROM WFAccao WHERE IDAccao = p_IDAccao;
END //

DROP PROCEDURE IF EXISTS WF_GetAccoesPorTransicao //
CREATE PROCEDURE WF_GetAccoesPorTransicao(IN p_IDPassoDe INT, IN p_IDPassoPara INT)
BEGIN
    SELECT a.IDAccao, a.Descricao AS DescAccao, a.SPName, a.Comentarios, a.Utilizador
    FROM WFAccaoTransicao at JOIN WFAccao a ON a.IDAccao = at.IDAccao
    WHERE at.IDPassoDe = p_IDPassoDe AND at.IDPassoPara = p_IDPassoPara
    ORDER BY a.Descricao;
END //

-- As acções do catálogo, com Associada = 1 as da transição.
DROP PROCEDURE IF EXISTS WF_GetAccoesEntrePassos //
CREATE PROCEDURE WF_GetAccoesEntrePassos(IN p_IDPassoDe INT, IN p_IDPassoPara INT)
BEGIN
    SELECT a.IDAccao, a.Descricao AS DescAccao, a.SPName, a.Comentarios, a.Utilizador,
           (at.IDAccao IS NOT NULL) AS Associada
    FROM WFAccao a
    LEFT JOIN WFAccaoTransicao at ON at.IDAccao = a.IDAccao AND at.IDPassoDe = p_IDPassoDe AND at.IDPassoPara = p_IDPassoPara
    ORDER BY a.Descricao;
END //

-- 100: passo inexistente; 200: transição inexistente; 300: associação já existe.
DROP PROCEDURE IF EXISTS WF_AccaoAssociaTransicao //
CREATE PROCEDURE WF_AccaoAssociaTransicao(IN p_IDPassoDe INT, IN p_IDPassoPara INT, IN p_IDAccao INT)
BEGIN
    IF (SELECT COUNT(*) FROM WFPasso WHERE IDPasso IN (p_IDPassoDe, p_IDPassoPara)) < IF(p_IDPassoDe = p_IDPassoPara, 1, 2) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Passo inexistente.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM WFTransicao WHERE IDPassoDe = p_IDPassoDe AND IDPassoPara = p_IDPassoPara) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '200 Transição inexistente.';
    END IF;
    IF EXISTS (SELECT 1 FROM WFAccaoTransicao WHERE IDPassoDe = p_IDPassoDe AND IDPassoPara = p_IDPassoPara AND IDAccao = p_IDAccao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '300 A acção já está associada à transição.';
    END IF;
    INSERT INTO WFAccaoTransicao (IDPassoDe, IDPassoPara, IDAccao) VALUES (p_IDPassoDe, p_IDPassoPara, p_IDAccao);
END //

-- 100: passo inexistente; 200: transição inexistente; 300: associação inexistente.
DROP PROCEDURE IF EXISTS WF_AccaoDesassociaTransicao //
CREATE PROCEDURE WF_AccaoDesassociaTransicao(IN p_IDPassoDe INT, IN p_IDPassoPara INT, IN p_IDAccao INT)
BEGIN
    IF (SELECT COUNT(*) FROM WFPasso WHERE IDPasso IN (p_IDPassoDe, p_IDPassoPara)) < IF(p_IDPassoDe = p_IDPassoPara, 1, 2) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Passo inexistente.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM WFTransicao WHERE IDPassoDe = p_IDPassoDe AND IDPassoPara = p_IDPassoPara) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '200 Transição inexistente.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM WFAccaoTransicao WHERE IDPassoDe = p_IDPassoDe AND IDPassoPara = p_IDPassoPara AND IDAccao = p_IDAccao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '300 A acção não está associada à transição.';
    END IF;
    DELETE FROM WFAccaoTransicao WHERE IDPassoDe = p_IDPassoDe AND IDPassoPara = p_IDPassoPara AND IDAccao = p_IDAccao;
END //

-- Condições ---------------------------------------------------------------------------------

-- Duas tabelas: as condições (sem IDParent) e as subcondições (com IDParent). Com @IDCondicao só
-- essa condição e as suas subcondições; 100: condição inexistente.
DROP PROCEDURE IF EXISTS WF_GetListaCondicoes //
CREATE PROCEDURE WF_GetListaCondicoes(IN p_IDCondicao INT)
BEGIN
    IF p_IDCondicao IS NOT NULL AND NOT EXISTS (SELECT 1 FROM WFCondicao WHERE IDCondicao = p_IDCondicao AND IDParent IS NULL) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Condição inexistente.';
    END IF;
    SELECT IDCondicao, Descricao AS DescCondicao, SPName, Ctrl, Comentarios, Activa
    FROM WFCondicao WHERE IDParent IS NULL AND (p_IDCondicao IS NULL OR IDCondicao = p_IDCondicao)
    ORDER BY Descricao;
    SELECT IDCondicao, Descricao AS DescCondicao, SPName, Ctrl, Comentarios, Activa, IDParent
    FROM WFCondicao WHERE IDParent IS NOT NULL AND (p_IDCondicao IS NULL OR IDParent = p_IDCondicao)
    ORDER BY IDParent, IDCondicao;
END //

-- Cria (IDCondicao 0) ou altera uma condição e substitui as suas subcondições pelas do XML
-- (<ROOT><SCS><SC><ACT/><CMT/><CID/><CTR/><DSC/><SPN/></SC>...</SCS></ROOT>; sem XML, nenhuma).
-- 100: descrição repetida.
DROP PROCEDURE IF EXISTS WF_SaveCondicao //
CREATE PROCEDURE WF_SaveCondicao(IN p_Activa TINYINT(1), IN p_Comentario VARCHAR(500), IN p_IDCondicao INT, IN p_Ctrl VARCHAR(300),
                                 IN p_Descricao VARCHAR(200), IN p_SPName VARCHAR(200), IN p_XMLSubConds LONGTEXT)
BEGIN
    DECLARE v_ID INT DEFAULT IFNULL(p_IDCondicao, 0);
    DECLARE v_N INT DEFAULT 0;
    DECLARE i INT DEFAULT 1;
    DECLARE v_CID INT;
    DECLARE v_SC VARCHAR(50);
    DECLARE v_Manter TEXT DEFAULT ',';

    IF EXISTS (SELECT 1 FROM WFCondicao WHERE Descricao = p_Descricao AND IDParent IS NULL AND IDCondicao <> v_ID) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Já existe uma condição com esta descrição.';
    END IF;
    IF v_ID <= 0 THEN
        INSERT INTO WFCondicao (Descricao, SPName, Ctrl, Comentarios, Activa) VALUES (p_Descricao, p_SPName, p_Ctrl, p_Comentario, IFNULL(p_Activa, 1));
        SET v_ID = LAST_INSERT_ID();
    ELSE
        UPDATE WFCondicao SET Descricao = p_Descricao, SPName = p_SPName, Ctrl = p_Ctrl, Comentarios = p_Comentario, Activa = IFNULL(p_Activa, 1)
        WHERE IDCondicao = v_ID;
    END IF;

    IF p_XMLSubConds IS NOT NULL THEN
        SET v_N = ExtractValue(p_XMLSubConds, 'count(/ROOT/SCS/SC)');
    END IF;
    WHILE i <= v_N DO
        SET v_SC = CONCAT('/ROOT/SCS/SC[', i, ']/');
        SET v_CID = IFNULL(WF_XmlValor(p_XMLSubConds, CONCAT(v_SC, 'CID')), 0);
        IF v_CID > 0 AND EXISTS (SELECT 1 FROM WFCondicao WHERE IDCondicao = v_CID AND IDParent = v_ID) THEN
            UPDATE WFCondicao SET Descricao = WF_XmlValor(p_XMLSubConds, CONCAT(v_SC, 'DSC')), SPName = WF_XmlValor(p_XMLSubConds, CONCAT(v_SC, 'SPN')),
                                  Ctrl = WF_XmlValor(p_XMLSubConds, CONCAT(v_SC, 'CTR')), Comentarios = WF_XmlValor(p_XMLSubConds, CONCAT(v_SC, 'CMT')),
                                  Activa = IFNULL(WF_XmlValor(p_XMLSubConds, CONCAT(v_SC, 'ACT')), 1)
            WHERE IDCondicao = v_CID;
        ELSE
            INSERT INTO WFCondicao (Descricao, SPName, Ctrl, Comentarios, Activa, IDParent)
            VALUES (WF_XmlValor(p_XMLSubConds, CONCAT(v_SC, 'DSC')), WF_XmlValor(p_XMLSubConds, CONCAT(v_SC, 'SPN')),
                    WF_XmlValor(p_XMLSubConds, CONCAT(v_SC, 'CTR')), WF_XmlValor(p_XMLSubConds, CONCAT(v_SC, 'CMT')),
                    IFNULL(WF_XmlValor(p_XMLSubConds, CONCAT(v_SC, 'ACT')), 1), v_ID);
            SET v_CID = LAST_INSERT_ID();
        END IF;
        SET v_Manter = CONCAT(v_Manter, v_CID, ',');
        SET i = i + 1;
    END WHILE;
    DELETE FROM WFCondicao WHERE IDParent = v_ID AND LOCATE(CONCAT(',', IDCondicao, ','), v_Manter) = 0;
END //

-- 100: a condição está associada a transições.
DROP PROCEDURE IF EXISTS WF_DeleteCondicao //
CREATE PROCEDURE WF_DeleteCondicao(IN p_IDCondicao INT)
BEGIN
    IF EXISTS (SELECT 1 FROM WFCondicaoTransicao WHERE IDCondicao = p_IDCondicao OR IDCondicaoNext = p_IDCondicao)
       OR EXISTS (SELECT 1 FROM WFTransicao WHERE IDCondicao = p_IDCondicao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 A condição está associada a transições.';
    END IF;
    DELETE FROM WFCondicao WHERE IDParent = p_IDCondicao;
    DELETE FROM WFCondicao WHERE IDCondicao = p_IDCondicao;
END //

-- Associa a condição à transição (origem + resposta). Sem requisito é a primeira condição: o seu
-- sucesso leva ao passo da transição. Com requisito, o sucesso do requisito leva a esta condição.
-- @Update muda o requisito de uma associação existente. 100: já existe; 200: não existe.
DROP PROCEDURE IF EXISTS WF_SaveAssociacaoCondicoes //
CREATE PROCEDURE WF_SaveAssociacaoCondicoes(IN p_IDPassoDe INT, IN p_Resposta VARCHAR(200), IN p_IDCondicao INT,
                                            IN p_IDCondicaoRequisito INT, IN p_Update TINYINT(1))
BEGIN
    DECLARE v_IDPassoPara INT;
    DECLARE v_Existe INT DEFAULT 0;

    SELECT IDPassoPara INTO v_IDPassoPara FROM WFTransicao WHERE IDPassoDe = p_IDPassoDe AND Resposta <=> p_Resposta LIMIT 1;
    SET v_Existe = EXISTS (SELECT 1 FROM WFCondicaoTransicao WHERE IDPassoDe = p_IDPassoDe AND Resposta <=> p_Resposta
                           AND (IDCondicao = p_IDCondicao OR IDCondicaoNext = p_IDCondicao));
    IF IFNULL(p_Update, 0) = 0 AND v_Existe THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 A condição já está associada à transição.';
    END IF;
    IF p_Update = 1 AND NOT v_Existe THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '200 A condição não está associada à transição.';
    END IF;

    IF p_Update = 1 THEN
        DELETE FROM WFCondicaoTransicao WHERE IDPassoDe = p_IDPassoDe AND Resposta <=> p_Resposta AND IDCondicaoNext = p_IDCondicao;
        UPDATE WFTransicao SET IDCondicao = NULL WHERE IDPassoDe = p_IDPassoDe AND Resposta <=> p_Resposta AND IDCondicao = p_IDCondicao;
    ELSE
        INSERT INTO WFCondicaoTransicao (IDPassoDe, Resposta, IDCondicao, Sucesso, IDCondicaoNext, IDPassoPara)
        VALUES (p_IDPassoDe, p_Resposta, p_IDCondicao, 1, NULL, v_IDPassoPara);
    END IF;
    IF p_IDCondicaoRequisito IS NULL THEN
        UPDATE WFTransicao SET IDCondicao = p_IDCondicao WHERE IDPassoDe = p_IDPassoDe AND Resposta <=> p_Resposta;
    ELSE
        INSERT INTO WFCondicaoTransicao (IDPassoDe, Resposta, IDCondicao, Sucesso, IDCondicaoNext, IDPassoPara)
        VALUES (p_IDPassoDe, p_Resposta, p_IDCondicaoRequisito, 1, p_IDCondicao, NULL);
    END IF;
END //

-- Encaminhamento das condições da transição: por condição e resultado, a condição seguinte e/ou o passo (0 = nenhum).
DROP PROCEDURE IF EXISTS WF_GetListaCondicoesTransicao //
CREATE PROCEDURE WF_GetListaCondicoesTransicao(IN p_IDPassoDe INT, IN p_Resposta VARCHAR(200))
BEGIN
    SELECT IDCondicao, Sucesso, IFNULL(IDCondicaoNext, 0) AS IDCondicaoNext, IFNULL(IDPassoPara, 0) AS IDPassoPara
    FROM WFCondicaoTransicao
    WHERE IDPassoDe = p_IDPassoDe AND Resposta <=> p_Resposta
    ORDER BY IDRota;
END //

-- A primeira condição da transição (IDCondicao) ou, sem condições, o passo de destino (IDPassoPara).
DROP PROCEDURE IF EXISTS WFCarta_DevolveCondicaoOuPasso //
CREATE PROCEDURE WFCarta_DevolveCondicaoOuPasso(IN p_IDPassoDe INT, IN p_Resposta VARCHAR(200))
BEGIN
    SELECT t.IDCondicao, c.Descricao AS DescCondicao, c.SPName, c.Ctrl,
           CASE WHEN t.IDCondicao IS NULL THEN t.IDPassoPara END AS IDPassoPara
    FROM WFTransicao t LEFT JOIN WFCondicao c ON c.IDCondicao = t.IDCondicao
    WHERE t.IDPassoDe = p_IDPassoDe AND t.Resposta <=> p_Resposta AND t.Activo = 1;
END //

-- O que se segue à condição no ramo de sucesso ou insucesso: a condição seguinte e/ou o passo.
DROP PROCEDURE IF EXISTS WFCarta_DevolveCondicaoTransicao //
CREATE PROCEDURE WFCarta_DevolveCondicaoTransicao(IN p_IDPassoDe INT, IN p_Resposta VARCHAR(200), IN p_IDCondicao INT, IN p_Sucesso TINYINT(1))
BEGIN
    SELECT r.IDCondicaoNext AS IDCondicao, c.Descricao AS DescCondicao, c.SPName, c.Ctrl, r.IDPassoPara
    FROM WFCondicaoTransicao r LEFT JOIN WFCondicao c ON c.IDCondicao = r.IDCondicaoNext
    WHERE r.IDPassoDe = p_IDPassoDe AND r.Resposta <=> p_Resposta AND r.IDCondicao = p_IDCondicao AND r.Sucesso = p_Sucesso
    ORDER BY r.IDRota;
END //

-- Importa um processo em XML:
-- <Processo Descricao="" Key="" Activo="1">
--   <Passo Ref="a" Descricao="" Pergunta="" Inicial="1" Final="0"/>
--   <Transicao De="a" Para="b" Resposta=""/>
--   <Condicao Ref="c" Descricao="" SPName="" Ctrl=""/>          (nova, ou a existente com a descrição)
--   <Rota De="a" Resposta="" Condicao="c" Sucesso="1" CondicaoNext="c2" Para="b"/>
-- </Processo>
-- 100: já existe um processo com a descrição; 200: sem um passo inicial.
DROP PROCEDURE IF EXISTS WF_ImportarXML //
CREATE PROCEDURE WF_ImportarXML(IN p_XML LONGTEXT, IN p_UserID BIGINT)
BEGIN
    DECLARE v_IDProcesso INT;
    DECLARE v_Desc VARCHAR(200) DEFAULT WF_XmlValor(p_XML, '/Processo/@Descricao');
    DECLARE v_N INT;
    DECLARE i INT;
    DECLARE v_E VARCHAR(60);
    DECLARE v_ID INT;

    IF v_Desc IS NULL OR EXISTS (SELECT 1 FROM WFProcesso WHERE Descricao = v_Desc) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '100 Já existe um processo com esta descrição.';
    END IF;
    IF ExtractValue(p_XML, 'count(/Processo/Passo[@Inicial="1"])') <> 1 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '200 O processo tem de ter um passo inicial.';
    END IF;

    CREATE TEMPORARY TABLE IF NOT EXISTS tmpWFImport (Tipo CHAR(1), Ref VARCHAR(100), ID INT, PRIMARY KEY (Tipo, Ref));
    DELETE FROM tmpWFImport;

    INSERT INTO WFProcesso (Descricao, KeyProcesso, Activo, IDAccount, DataAlteracao)
    VALUES (v_Desc, WF_XmlValor(p_XML, '/Processo/@Key'), IFNULL(WF_XmlValor(p_XML, '/Processo/@Activo'), 1), p_UserID, NOW());
    SET v_IDProcesso = LAST_INSERT_ID();

    SET v_N = ExtractValue(p_XML, 'count(/Processo/Passo)'), i = 1;
    WHILE i <= v_N DO
        SET v_E = CONCAT('/Processo/Passo[', i, ']/@');
        INSERT INTO WFPasso (IDProcesso, Descricao, Pergunta, Inicial, Final, Activo)
        VALUES (v_IDProcesso, WF_XmlValor(p_XML, CONCAT(v_E, 'Descricao')), WF_XmlValor(p_XML, CONCAT(v_E, 'Pergunta')),
                IFNULL(WF_XmlValor(p_XML, CONCAT(v_E, 'Inicial')), 0), IFNULL(WF_XmlValor(p_XML, CONCAT(v_E, 'Final')), 0), 1);
        INSERT INTO tmpWFImport VALUES ('P', WF_XmlValor(p_XML, CONCAT(v_E, 'Ref')), LAST_INSERT_ID());
        SET i = i + 1;
    END WHILE;

    SET v_N = ExtractValue(p_XML, 'count(/Processo/Transicao)'), i = 1;
    WHILE i <= v_N DO
        SET v_E = CONCAT('/Processo/Transicao[', i, ']/@');
        INSERT INTO WFTransicao (IDPassoDe, IDPassoPara, Resposta, Activo)
        SELECT d.ID, p.ID, WF_XmlValor(p_XML, CONCAT(v_E, 'Resposta')), 1
        FROM tmpWFImport d, tmpWFImport p
        WHERE d.Tipo = 'P' AND d.Ref = WF_XmlValor(p_XML, CONCAT(v_E, 'De')) AND p.Tipo = 'P' AND p.Ref = WF_XmlValor(p_XML, CONCAT(v_E, 'Para'));
        SET i = i + 1;
    END WHILE;

    SET v_N = ExtractValue(p_XML, 'count(/Processo/Condicao)'), i = 1;
    WHILE i <= v_N DO
        SET v_E = CONCAT('/Processo/Condicao[', i, ']/@'), v_ID = NULL;
        SELECT IDCondicao INTO v_ID FROM WFCondicao WHERE IDParent IS NULL AND Descricao = WF_XmlValor(p_XML, CONCAT(v_E, 'Descricao')) LIMIT 1;
        IF v_ID IS NULL THEN
            INSERT INTO WFCondicao (Descricao, SPName, Ctrl, Activa)
            VALUES (WF_XmlValor(p_XML, CONCAT(v_E, 'Descricao')), WF_XmlValor(p_XML, CONCAT(v_E, 'SPName')), WF_XmlValor(p_XML, CONCAT(v_E, 'Ctrl')), 1);
            SET v_ID = LAST_INSERT_ID();
        END IF;
        INSERT INTO tmpWFImport VALUES ('C', WF_XmlValor(p_XML, CONCAT(v_E, 'Ref')), v_ID);
        SET i = i + 1;
    END WHILE;

    SET v_N = ExtractValue(p_XML, 'count(/Processo/Rota)'), i = 1;
    WHILE i <= v_N DO
        SET v_E = CONCAT('/Processo/Rota[', i, ']/@');
        INSERT INTO WFCondicaoTransicao (IDPassoDe, Resposta, IDCondicao, Sucesso, IDCondicaoNext, IDPassoPara)
        SELECT d.ID, WF_XmlValor(p_XML, CONCAT(v_E, 'Resposta')), c.ID, IFNULL(WF_XmlValor(p_XML, CONCAT(v_E, 'Sucesso')), 1),
               (SELECT n.ID FROM tmpWFImport n WHERE n.Tipo = 'C' AND n.Ref = WF_XmlValor(p_XML, CONCAT(v_E, 'CondicaoNext'))),
               (SELECT p.ID FROM tmpWFImport p WHERE p.Tipo = 'P' AND p.Ref = WF_XmlValor(p_XML, CONCAT(v_E, 'Para')))
        FROM tmpWFImport d, tmpWFImport c
        WHERE d.Tipo = 'P' AND d.Ref = WF_XmlValor(p_XML, CONCAT(v_E, 'De')) AND c.Tipo = 'C' AND c.Ref = WF_XmlValor(p_XML, CONCAT(v_E, 'Condicao'));
        SET i = i + 1;
    END WHILE;

    -- A primeira condição de cada transição: a que não é seguinte de nenhuma outra.
    UPDATE WFTransicao t JOIN WFPasso ps ON ps.IDPasso = t.IDPassoDe
    SET t.IDCondicao = (SELECT MIN(r.IDCondicao) FROM WFCondicaoTransicao r
                        WHERE r.IDPassoDe = t.IDPassoDe AND r.Resposta <=> t.Resposta
                          AND NOT EXISTS (SELECT 1 FROM WFCondicaoTransicao x WHERE x.IDPassoDe = r.IDPassoDe
                                          AND x.Resposta <=> r.Resposta AND x.IDCondicaoNext = r.IDCondicao))
    WHERE ps.IDProcesso = v_IDProcesso;
    DROP TEMPORARY TABLE tmpWFImport;
END //

-- =============================================================================================
-- Tickets do helpdesk (os pedidos do workflow)
-- =============================================================================================

-- Tickets (com processo, passo e entidade), o seu histórico e os anexos, filtrados.
DROP PROCEDURE IF EXISTS HD_SelectTicketContents //
CREATE PROCEDURE HD_SelectTicketContents(IN p_IDProcesso INT, IN p_IDPasso INT, IN p_IDTicket BIGINT, IN p_NumTicket VARCHAR(30))
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpHDTickets;
    CREATE TEMPORARY TABLE tmpHDTickets AS
    SELECT p.IDPedido AS IDTicket, p.NumTicket, p.IDProcesso, pr.Descricao AS Processo, p.IDPassoActual AS IDPasso,
           ps.Descricao AS Passo, ps.Final, p.IDTipoEntidade, te.Descricao AS TipoEntidade, p.IDEntidade,
           p.DataCriacao, p.DataPasso, p.IDAccountCriacao, p.IDAccountAtribuicao, a.Description AS UserAtribuicao
    FROM WFPedido p
    JOIN WFProcesso pr ON pr.IDProcesso = p.IDProcesso
    JOIN WFPasso ps ON ps.IDPasso = p.IDPassoActual
    JOIN WFTipoEntidade te ON te.IDTipoEntidade = p.IDTipoEntidade
    LEFT JOIN AdminAccount a ON a.IDAccount = p.IDAccountAtribuicao
    WHERE (p_IDProcesso IS NULL OR p.IDProcesso = p_IDProcesso)
      AND (p_IDPasso IS NULL OR p.IDPassoActual = p_IDPasso)
      AND (p_IDTicket IS NULL OR p.IDPedido = p_IDTicket)
      AND (p_NumTicket IS NULL OR p.NumTicket = p_NumTicket);

    SELECT * FROM tmpHDTickets ORDER BY IDTicket DESC;
    SELECT h.IDPedido AS IDTicket, h.IDHistorico, h.IDPassoDe, pd.Descricao AS PassoDe, h.IDPassoPara, pp.Descricao AS PassoPara, h.IDAccount, h.Data
    FROM WFPedidoHistorico h JOIN tmpHDTickets t ON t.IDTicket = h.IDPedido
    LEFT JOIN WFPasso pd ON pd.IDPasso = h.IDPassoDe JOIN WFPasso pp ON pp.IDPasso = h.IDPassoPara
    ORDER BY h.IDPedido, h.IDHistorico;
    SELECT an.IDPedido AS IDTicket, an.IDFicheiro AS IDAnexo, an.NomeFicheiro, an.Descricao, an.Bytes, an.Data
    FROM WFPedidoAnexo an JOIN tmpHDTickets t ON t.IDTicket = an.IDPedido
    ORDER BY an.IDPedido, an.IDFicheiro;
    DROP TEMPORARY TABLE tmpHDTickets;
END //

DROP PROCEDURE IF EXISTS HD_SelectIDProcessoFromKey //
CREATE PROCEDURE HD_SelectIDProcessoFromKey(IN p_Key VARCHAR(100))
BEGIN
    SELECT IDProcesso FROM WFProcesso WHERE KeyProcesso = p_Key;
END //

-- Os estados (passos) de um processo.
DROP PROCEDURE IF EXISTS HD_SelectEstadosProcesso //
CREATE PROCEDURE HD_SelectEstadosProcesso(IN p_IDProcesso INT)
BEGIN
    SELECT IDPasso, Descricao, Inicial, Final, Activo FROM WFPasso
    WHERE IDProcesso = p_IDProcesso ORDER BY Inicial DESC, Final, IDPasso;
END //

DROP PROCEDURE IF EXISTS REP_GetProcessos //
CREATE PROCEDURE REP_GetProcessos()
BEGIN
    SELECT IDProcesso, Descricao, KeyProcesso FROM WFProcesso WHERE Activo = 1 ORDER BY Descricao;
END //

-- Pesquisa de tickets por um filtro XML; cada elemento é opcional:
-- <Filtro><IDProcesso/><IDPasso/><NumTicket/><IDTipoEntidade/><IDEntidade/><DataInicio/><DataFim/><Abertos/></Filtro>
DROP PROCEDURE IF EXISTS HD_PesquisaTicket //
CREATE PROCEDURE HD_PesquisaTicket(IN p_XmlFilter LONGTEXT)
BEGIN
    DECLARE v_IDProcesso INT DEFAULT WF_XmlValor(p_XmlFilter, '/Filtro/IDProcesso');
    DECLARE v_IDPasso INT DEFAULT WF_XmlValor(p_XmlFilter, '/Filtro/IDPasso');
    DECLARE v_NumTicket VARCHAR(30) DEFAULT WF_XmlValor(p_XmlFilter, '/Filtro/NumTicket');
    DECLARE v_IDTipoEntidade INT DEFAULT WF_XmlValor(p_XmlFilter, '/Filtro/IDTipoEntidade');
    DECLARE v_IDEntidade BIGINT DEFAULT WF_XmlValor(p_XmlFilter, '/Filtro/IDEntidade');
    DECLARE v_DataInicio DATE DEFAULT WF_XmlValor(p_XmlFilter, '/Filtro/DataInicio');
    DECLARE v_DataFim DATE DEFAULT WF_XmlValor(p_XmlFilter, '/Filtro/DataFim');
    DECLARE v_Abertos TINYINT DEFAULT WF_XmlValor(p_XmlFilter, '/Filtro/Abertos');

    SELECT p.IDPedido AS IDTicket, p.NumTicket, p.IDProcesso, pr.Descricao AS Processo, p.IDPassoActual AS IDPasso,
           ps.Descricao AS Passo, p.IDTipoEntidade, te.Descricao AS TipoEntidade, p.IDEntidade, p.DataCriacao, p.DataPasso
    FROM WFPedido p
    JOIN WFProcesso pr ON pr.IDProcesso = p.IDProcesso
    JOIN WFPasso ps ON ps.IDPasso = p.IDPassoActual
    JOIN WFTipoEntidade te ON te.IDTipoEntidade = p.IDTipoEntidade
    WHERE (v_IDProcesso IS NULL OR p.IDProcesso = v_IDProcesso)
      AND (v_IDPasso IS NULL OR p.IDPassoActual = v_IDPasso)
      AND (v_NumTicket IS NULL OR p.NumTicket = v_NumTicket)
      AND (v_IDTipoEntidade IS NULL OR p.IDTipoEntidade = v_IDTipoEntidade)
      AND (v_IDEntidade IS NULL OR p.IDEntidade = v_IDEntidade)
      AND (v_DataInicio IS NULL OR p.DataCriacao >= v_DataInicio)
      AND (v_DataFim IS NULL OR p.DataCriacao < v_DataFim + INTERVAL 1 DAY)
      AND (IFNULL(v_Abertos, 0) = 0 OR ps.Final = 0)
    ORDER BY p.IDPedido DESC;
END //

-- Antevisão do passo: sem condição, só as acções da transição IDPassoActual -> IDPassoSeguinte;
-- com condição, primeiro as condições (a condição, as suas subcondições e a cadeia das condições
-- seguintes, com IDCondicaoTriggered = a condição que as despoletou) e depois as acções.
DROP PROCEDURE IF EXISTS HD_GetAccoesPasso //
CREATE PROCEDURE HD_GetAccoesPasso(IN p_IDTicket INT, IN p_IDPassoActual INT, IN p_IDCondicao INT, IN p_Resposta VARCHAR(200),
                                   IN p_IDPassoSeguinte INT, IN p_IDAccount INT)
BEGIN
    IF IFNULL(p_IDCondicao, 0) > 0 THEN
        DROP TEMPORARY TABLE IF EXISTS tmpHDCadeia;
        CREATE TEMPORARY TABLE tmpHDCadeia AS
        WITH RECURSIVE cadeia (IDCondicao, IDCondicaoTriggered, Sucesso, Nivel) AS (
            SELECT p_IDCondicao, CAST(NULL AS SIGNED), 1, 0
            UNION
            SELECT r.IDCondicaoNext, r.IDCondicao, r.Sucesso, c.Nivel + 1
            FROM cadeia c JOIN WFCondicaoTransicao r ON r.IDCondicao = c.IDCondicao
            WHERE r.IDPassoDe = p_IDPassoActual AND r.Resposta <=> p_Resposta AND r.IDCondicaoNext IS NOT NULL AND c.Nivel < 20
        )
        SELECT IDCondicao, MIN(IDCondicaoTriggered) AS IDCondicaoTriggered, MAX(Sucesso) AS Sucesso FROM cadeia
        GROUP BY IDCondicao;

        SELECT c.IDCondicao, c.Descricao AS DescCondicao, c.SPName, c.Ctrl, CAST(NULL AS SIGNED) AS IDParent,
               k.IDCondicaoTriggered, k.Sucesso
        FROM tmpHDCadeia k JOIN WFCondicao c ON c.IDCondicao = k.IDCondicao
        UNION ALL
        SELECT s.IDCondicao, s.Descricao, s.SPName, s.Ctrl, s.IDParent, NULL, 1
        FROM tmpHDCadeia k JOIN WFCondicao s ON s.IDParent = k.IDCondicao;
        DROP TEMPORARY TABLE tmpHDCadeia;
    END IF;

    SELECT a.IDAccao, a.Descricao AS DescAccao, IFNULL(a.Comentarios, '') AS Comentarios, a.SPName, a.Utilizador
    FROM WFAccaoTransicao at JOIN WFAccao a ON a.IDAccao = at.IDAccao
    WHERE at.IDPassoDe = p_IDPassoActual AND at.IDPassoPara = p_IDPassoSeguinte
    ORDER BY a.IDAccao;
END //

DROP PROCEDURE IF EXISTS HD_GetAnexoTicket //
CREATE PROCEDURE HD_GetAnexoTicket(IN p_IDAnexo INT)
BEGIN
    SELECT Ficheiro FROM WFPedidoAnexo WHERE IDFicheiro = p_IDAnexo;
END //

DROP PROCEDURE IF EXISTS TicketsGetAnexo //
CREATE PROCEDURE TicketsGetAnexo(IN p_IDAnexo INT)
BEGIN
    SELECT IDFicheiro AS IDAnexo, IDPedido AS IDTicket, NomeFicheiro, Descricao, Bytes, Ficheiro, Data
    FROM WFPedidoAnexo WHERE IDFicheiro = p_IDAnexo;
END //

-- Tickets dos requerimentos de carta (processo RequerimentosCarta, IDEntidade do pedido =
-- Requerimentos.IDRequerimento) e a lista dos seus anexos.
DROP PROCEDURE IF EXISTS TicketsRequerimento_Select //
CREATE PROCEDURE TicketsRequerimento_Select(IN p_IDPasso INT, IN p_IDEntidade BIGINT, IN p_NumRequerimento VARCHAR(20), IN p_IDTicket BIGINT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmpTicketsReq;
    CREATE TEMPORARY TABLE tmpTicketsReq AS
    SELECT p.IDPedido AS IDTicket, p.NumTicket, p.IDPassoActual AS IDPasso, ps.Descricao AS Passo, ps.Final,
           r.IDRequerimento, r.NumRequerimento, r.IDEntidade, p.DataCriacao, p.DataPasso
    FROM WFPedido p
    JOIN WFProcesso pr ON pr.IDProcesso = p.IDProcesso
    JOIN WFPasso ps ON ps.IDPasso = p.IDPassoActual
    JOIN Requerimentos r ON r.IDRequerimento = p.IDEntidade
    WHERE pr.KeyProcesso = 'RequerimentosCarta'
      AND (p_IDPasso IS NULL OR p.IDPassoActual = p_IDPasso)
      AND (p_IDEntidade IS NULL OR r.IDEntidade = p_IDEntidade)
      AND (p_NumRequerimento IS NULL OR r.NumRequerimento = p_NumRequerimento)
      AND (p_IDTicket IS NULL OR p.IDPedido = p_IDTicket);

    SELECT * FROM tmpTicketsReq ORDER BY IDTicket DESC;
    SELECT an.IDFicheiro AS IDAnexo, an.IDPedido AS IDTicket, an.NomeFicheiro, an.Descricao, an.Bytes, an.Data
    FROM WFPedidoAnexo an JOIN tmpTicketsReq t ON t.IDTicket = an.IDPedido
    ORDER BY an.IDPedido, an.IDFicheiro;
    DROP TEMPORARY TABLE tmpTicketsReq;
END //

-- O ticket, só quando está aberto (num passo que não é final).
DROP PROCEDURE IF EXISTS WF_VerificaTicketAberto //
CREATE PROCEDURE WF_VerificaTicketAberto(IN p_IDTicket BIGINT)
BEGIN
    SELECT p.IDPedido AS IDTicket, p.NumTicket, p.IDPassoActual, ps.Descricao AS Passo, p.DataPasso
    FROM WFPedido p JOIN WFPasso ps ON ps.IDPasso = p.IDPassoActual
    WHERE p.IDPedido = p_IDTicket AND ps.Final = 0;
END //

DELIMITER ;
