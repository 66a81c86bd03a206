-- Procedimentos de backoffice (Admin).
USE inscricoes;
SET NAMES utf8mb4 COLLATE utf8mb4_unicode_ci;

DELIMITER //

-- Navegação -------------------------------------------------------------------------------------

-- Acerta a navegação (tabela Navegacao) pelo XML de Navegacao.xml: cada menu (/root/menus/menu, @nome,
-- @id) é uma área (TipoMenu 1); cada item (@id, nome, tooltip, controlo) é um ecrã (TipoMenu 3) do grupo
-- da área (o grupo que já tem, senão um novo com o id da área + 1). Os ecrãs dessas áreas que o XML
-- já não tem são apagados.
DROP PROCEDURE IF EXISTS ATD_SincronizaNavegacao //
CREATE PROCEDURE ATD_SincronizaNavegacao(IN p_IDAplicacao INT, IN p_XMLNav MEDIUMTEXT)
BEGIN
    DECLARE i INT DEFAULT 1;
    DECLARE j INT;
    DECLARE v_Menus INT;
    DECLARE v_Itens INT;
    DECLARE v_Menu VARCHAR(100);
    DECLARE v_Item VARCHAR(200);
    DECLARE v_IDMenu INT;
    DECLARE v_IDGrupo INT;
    DECLARE v_IDItem INT;
    DECLARE v_IDPai INT;
    DECLARE v_Areas VARCHAR(4000) DEFAULT '';
    DECLARE v_Vistos VARCHAR(4000) DEFAULT '';

    IF NOT EXISTS (SELECT 1 FROM AdminApplication WHERE IDApplication = p_IDAplicacao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A aplicação não existe.';
    END IF;
    SET v_Menus = ExtractValue(p_XMLNav, 'count(/root/menus/menu)');
    IF IFNULL(v_Menus, 0) = 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O XML de navegação não tem menus.';
    END IF;

    WHILE i <= v_Menus DO
        SET v_Menu = CONCAT('/root/menus/menu[', i, ']');
        SET v_IDMenu = ExtractValue(p_XMLNav, CONCAT(v_Menu, '/@id'));
        INSERT INTO Navegacao (ID, Descricao, TipoMenu, ParentID, Ctrl, Ordem)
        VALUES (v_IDMenu, ExtractValue(p_XMLNav, CONCAT(v_Menu, '/@nome')), 1, NULL, NULL, i)
        ON DUPLICATE KEY UPDATE Descricao = VALUES(Descricao), TipoMenu = 1, ParentID = NULL, Ordem = i;
        SET v_Areas = CONCAT(v_Areas, ',', v_IDMenu);

        SET v_IDGrupo = (SELECT MIN(ID) FROM Navegacao WHERE TipoMenu = 2 AND ParentID = v_IDMenu);
        SET v_Itens = ExtractValue(p_XMLNav, CONCAT('count(', v_Menu, '/item)'));
        IF v_IDGrupo IS NULL AND v_Itens > 0 THEN
            SET v_IDGrupo = v_IDMenu + 1;
            INSERT INTO Navegacao (ID, Descricao, TipoMenu, ParentID, Ctrl, Ordem)
            VALUES (v_IDGrupo, ExtractValue(p_XMLNav, CONCAT(v_Menu, '/@nome')), 2, v_IDMenu, NULL, 1);
        END IF;

        SET j = 1;
        WHILE j <= v_Itens DO
            SET v_Item = CONCAT(v_Menu, '/item[', j, ']');
            SET v_IDItem = ExtractValue(p_XMLNav, CONCAT(v_Item, '/@id'));
            SET v_IDPai = (SELECT n.ParentID FROM Navegacao n JOIN Navegacao g ON g.ID = n.ParentID
                           WHERE n.ID = v_IDItem AND g.TipoMenu = 2 AND g.ParentID = v_IDMenu);
            INSERT INTO Navegacao (ID, Descricao, TipoMenu, ParentID, Ctrl, Ordem)
            VALUES (v_IDItem, ExtractValue(p_XMLNav, CONCAT(v_Item, '/nome')), 3, IFNULL(v_IDPai, v_IDGrupo),
                    NULLIF(ExtractValue(p_XMLNav, CONCAT(v_Item, '/controlo')), ''), j)
            ON DUPLICATE KEY UPDATE Descricao = VALUES(Descricao), TipoMenu = 3, ParentID = VALUES(ParentID),
                Ctrl = VALUES(Ctrl), Ordem = j;
            SET v_Vistos = CONCAT(v_Vistos, ',', v_IDItem);
            SET j = j + 1;
        END WHILE;
        SET i = i + 1;
    END WHILE;

    DELETE n FROM Navegacao n JOIN Navegacao g ON g.ID = n.ParentID AND g.TipoMenu = 2
    WHERE n.TipoMenu = 3 AND FIND_IN_SET(g.ParentID, v_Areas) > 0 AND FIND_IN_SET(n.ID, v_Vistos) = 0;
END //

-- Contas: clientes, utilizadores e colaboradores -----------------------------------------------

-- Clientes activos (contas com dados de cliente).
DROP PROCEDURE IF EXISTS uspAdminGetClientes2 //
CREATE PROCEDURE uspAdminGetClientes2()
BEGIN
    SELECT a.IDAccount, a.Account, a.Description AS Nome, a.Email, c.Telemovel, c.IDClienteBCCS,
           c.TicketsEmpresa, c.SemCriacaoFactura
    FROM AdminAccount a JOIN AdminCliente c ON c.IDAccount = a.IDAccount
    WHERE a.Desactivado = 0
    ORDER BY a.Description;
END //

-- Cria (IDAccount <= 0) ou altera um cliente; a password só muda quando vem. Apagar desactiva a
-- conta (os tickets do cliente guardam-na).
DROP PROCEDURE IF EXISTS uspAdminSetClientes //
CREATE PROCEDURE uspAdminSetClientes(IN p_IDAccount BIGINT, IN p_Username VARCHAR(200), IN p_Nome VARCHAR(200),
    IN p_Password VARCHAR(100), IN p_Email VARCHAR(200), IN p_Telemovel VARCHAR(30), IN p_IDClienteBCCS BIGINT,
    IN p_TicketsEmpresa TINYINT(1), IN p_Delete TINYINT(1))
BEGIN
    DECLARE v_IDAccount INT DEFAULT p_IDAccount;

    IF p_Delete = 1 THEN
        UPDATE AdminAccount SET Desactivado = 1 WHERE IDAccount = p_IDAccount;
    ELSE
        IF EXISTS (SELECT 1 FROM AdminAccount WHERE Account = p_Username AND IDAccount <> IFNULL(p_IDAccount, 0)) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Já existe uma conta com este utilizador.';
        END IF;
        IF NOT EXISTS (SELECT 1 FROM AdminAccount WHERE IDAccount = p_IDAccount) THEN
            INSERT INTO AdminAccount (Account, Description, Password, IsGroup, Email, Desactivado, IDEmpresaDefault, IDFilialDefault, DataPassword)
            VALUES (p_Username, p_Nome, IFNULL(p_Password, ''), 0, p_Email, 0, 1, 1, NOW());
            SET v_IDAccount = LAST_INSERT_ID();
        ELSE
            UPDATE AdminAccount
            SET Account = p_Username, Description = p_Nome, Email = p_Email, Desactivado = 0,
                Password = IFNULL(p_Password, Password),
                DataPassword = IF(p_Password IS NULL, DataPassword, NOW())
            WHERE IDAccount = p_IDAccount;
        END IF;
        INSERT INTO AdminCliente (IDAccount, Telemovel, IDClienteBCCS, TicketsEmpresa)
        VALUES (v_IDAccount, p_Telemovel, p_IDClienteBCCS, IFNULL(p_TicketsEmpresa, 0))
        ON DUPLICATE KEY UPDATE Telemovel = p_Telemovel, IDClienteBCCS = p_IDClienteBCCS, TicketsEmpresa = IFNULL(p_TicketsEmpresa, 0);
    END IF;
END //

-- Todas as contas de utilizador (não grupos), com o papel de cada uma.
DROP PROCEDURE IF EXISTS uspAdminGetUtilizadores //
CREATE PROCEDURE uspAdminGetUtilizadores()
BEGIN
    SELECT a.IDAccount, a.Account, a.Description AS Nome, a.Email, a.Desactivado,
           (c.IDAccount IS NOT NULL) AS Cliente, (k.IDAccount IS NOT NULL) AS Colaborador
    FROM AdminAccount a
    LEFT JOIN AdminCliente c ON c.IDAccount = a.IDAccount
    LEFT JOIN AdminColaborador k ON k.IDAccount = a.IDAccount
    WHERE a.IsGroup = 0
    ORDER BY a.Description;
END //

-- Dados de um utilizador (ou de todos, sem IDAccount), com a empresa e a filial por omissão.
DROP PROCEDURE IF EXISTS spt_GetUsers //
CREATE PROCEDURE spt_GetUsers(IN p_IDAccount BIGINT)
BEGIN
    SELECT a.IDAccount, a.Account, a.Description, a.Email, a.Desactivado, a.IDEmpresaDefault, e.Empresa,
           a.IDFilialDefault, f.Filial, a.DataPassword
    FROM AdminAccount a
    LEFT JOIN AdminEmpresa e ON e.IDEmpresa = a.IDEmpresaDefault
    LEFT JOIN AdminFilial f ON f.IDEmpresa = a.IDEmpresaDefault AND f.IDFilial = a.IDFilialDefault
    WHERE a.IsGroup = 0 AND (p_IDAccount IS NULL OR a.IDAccount = p_IDAccount)
    ORDER BY a.Description;
END //

-- Colaboradores activos.
DROP PROCEDURE IF EXISTS uspAdminGetColaboradores //
CREATE PROCEDURE uspAdminGetColaboradores()
BEGIN
    SELECT a.IDAccount, a.Account, a.Description AS Nome, a.Email
    FROM AdminAccount a JOIN AdminColaborador k ON k.IDAccount = a.IDAccount
    WHERE a.Desactivado = 0
    ORDER BY a.Description;
END //

-- Todos os colaboradores, com agência, filial, preferências e grupos do helpdesk.
DROP PROCEDURE IF EXISTS uspAdminGetColaboradores2 //
CREATE PROCEDURE uspAdminGetColaboradores2()
BEGIN
    SELECT a.IDAccount, a.Account, a.Description AS Nome, a.Email, a.Desactivado, k.IDAgencia, g.Agencia,
           g.IDFilial, f.Filial, k.PodeCriarNumsServico, k.PodeEvitarCriacaoFactura,
           (SELECT GROUP_CONCAT(h.Descricao ORDER BY h.Descricao SEPARATOR ', ')
            FROM HD_GruposMembros m JOIN HD_Grupos h ON h.IDGrupo = m.IDGrupo WHERE m.IDAccount = a.IDAccount) AS Grupos
    FROM AdminAccount a
    JOIN AdminColaborador k ON k.IDAccount = a.IDAccount
    LEFT JOIN AdminAgencia g ON g.IDAgencia = k.IDAgencia
    LEFT JOIN AdminFilial f ON f.IDEmpresa = g.IDEmpresa AND f.IDFilial = g.IDFilial
    ORDER BY a.Description;
END //

-- Helpdesk: grupos, membros, responsáveis, filas, destinos, FAQ e tipos de ticket ----------------
-- As listas de ids vêm em texto separadas por vírgulas ("1,2,3").

-- Grupos com o número de membros, os responsáveis e as filas (IDsQueues como SetGrupos as recebe).
DROP PROCEDURE IF EXISTS ATD_AdminGetGrupos //
CREATE PROCEDURE ATD_AdminGetGrupos()
BEGIN
    SELECT g.IDGrupo, g.Descricao,
           (SELECT COUNT(*) FROM HD_GruposMembros m WHERE m.IDGrupo = g.IDGrupo) AS NumMembros,
           (SELECT GROUP_CONCAT(a.Description ORDER BY a.Description SEPARATOR ', ')
            FROM HD_GruposResponsaveis r JOIN AdminAccount a ON a.IDAccount = r.IDAccount WHERE r.IDGrupo = g.IDGrupo) AS Responsaveis,
           (SELECT GROUP_CONCAT(q.IDQueue ORDER BY q.IDQueue) FROM HD_GruposQueues q WHERE q.IDGrupo = g.IDGrupo) AS IDsQueues
    FROM HD_Grupos g
    ORDER BY g.Descricao;
END //

-- Grupos de que a conta é membro.
DROP PROCEDURE IF EXISTS uspAdminGetGruposUtilizador //
CREATE PROCEDURE uspAdminGetGruposUtilizador(IN p_IDAccount BIGINT)
BEGIN
    SELECT g.IDGrupo, g.Descricao,
           EXISTS (SELECT 1 FROM HD_GruposResponsaveis r WHERE r.IDGrupo = g.IDGrupo AND r.IDAccount = m.IDAccount) AS Responsavel
    FROM HD_GruposMembros m JOIN HD_Grupos g ON g.IDGrupo = m.IDGrupo
    WHERE m.IDAccount = p_IDAccount
    ORDER BY g.Descricao;
END //

-- Os grupos da conta passam a ser os da lista.
DROP PROCEDURE IF EXISTS uspAdminSetGruposUtilizador //
CREATE PROCEDURE uspAdminSetGruposUtilizador(IN p_IDAccount BIGINT, IN p_IDsGrupo VARCHAR(4000), IN p_IDAccountUpdate BIGINT)
BEGIN
    DECLARE v_IDs VARCHAR(4000) DEFAULT REPLACE(IFNULL(p_IDsGrupo, ''), ' ', '');
    IF NOT EXISTS (SELECT 1 FROM AdminAccount WHERE IDAccount = p_IDAccount AND IsGroup = 0) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O utilizador não existe.';
    END IF;
    DELETE FROM HD_GruposMembros WHERE IDAccount = p_IDAccount AND FIND_IN_SET(IDGrupo, v_IDs) = 0;
    INSERT IGNORE INTO HD_GruposMembros (IDGrupo, IDAccount, IDAccountUpdate)
    SELECT g.IDGrupo, p_IDAccount, p_IDAccountUpdate FROM HD_Grupos g WHERE FIND_IN_SET(g.IDGrupo, v_IDs) > 0;
END //

-- Grava (ou apaga) um grupo e as suas filas.
DROP PROCEDURE IF EXISTS uspAdminSetGrupos //
CREATE PROCEDURE uspAdminSetGrupos(IN p_IDGrupo INT, IN p_Descricao VARCHAR(100), IN p_IDsQueues VARCHAR(4000),
    IN p_IDAccount BIGINT, IN p_Delete TINYINT(1))
BEGIN
    DECLARE v_IDs VARCHAR(4000) DEFAULT REPLACE(IFNULL(p_IDsQueues, ''), ' ', '');
    DECLARE v_IDGrupo INT DEFAULT p_IDGrupo;
    IF p_Delete = 1 THEN
        DELETE FROM HD_Grupos WHERE IDGrupo = p_IDGrupo;
    ELSE
        IF IFNULL(TRIM(p_Descricao), '') = '' THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A descrição do grupo é obrigatória.';
        END IF;
        IF EXISTS (SELECT 1 FROM HD_Grupos WHERE IDGrupo = p_IDGrupo) THEN
            UPDATE HD_Grupos SET Descricao = p_Descricao, IDAccountUpdate = p_IDAccount, DataUpdate = NOW() WHERE IDGrupo = p_IDGrupo;
        ELSE
            INSERT INTO HD_Grupos (Descricao, IDAccountUpdate, DataUpdate) VALUES (p_Descricao, p_IDAccount, NOW());
            SET v_IDGrupo = LAST_INSERT_ID();
        END IF;
        DELETE FROM HD_GruposQueues WHERE IDGrupo = v_IDGrupo AND FIND_IN_SET(IDQueue, v_IDs) = 0;
        INSERT IGNORE INTO HD_GruposQueues (IDGrupo, IDQueue)
        SELECT v_IDGrupo, q.IDQueue FROM HD_Queues q WHERE FIND_IN_SET(q.IDQueue, v_IDs) > 0;
    END IF;
END //

-- Os membros do grupo passam a ser os da lista.
DROP PROCEDURE IF EXISTS uspAdminSetGrupoMembros //
CREATE PROCEDURE uspAdminSetGrupoMembros(IN p_IDGrupo INT, IN p_IDsMembros VARCHAR(4000), IN p_IDAccount BIGINT)
BEGIN
    DECLARE v_IDs VARCHAR(4000) DEFAULT REPLACE(IFNULL(p_IDsMembros, ''), ' ', '');
    IF NOT EXISTS (SELECT 1 FROM HD_Grupos WHERE IDGrupo = p_IDGrupo) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O grupo não existe.';
    END IF;
    DELETE FROM HD_GruposMembros WHERE IDGrupo = p_IDGrupo AND FIND_IN_SET(IDAccount, v_IDs) = 0;
    INSERT IGNORE INTO HD_GruposMembros (IDGrupo, IDAccount, IDAccountUpdate)
    SELECT p_IDGrupo, a.IDAccount, p_IDAccount FROM AdminAccount a WHERE a.IsGroup = 0 AND FIND_IN_SET(a.IDAccount, v_IDs) > 0;
END //

-- Grupo com filas, membros e responsáveis (XML <ROOT><IDR><IDACCOUNT>n</IDACCOUNT></IDR>...</ROOT>).
DROP PROCEDURE IF EXISTS uspAdminSetGrupos2 //
CREATE PROCEDURE uspAdminSetGrupos2(IN p_IDGrupo INT, IN p_Descricao VARCHAR(100), IN p_IDsQueues VARCHAR(4000),
    IN p_IDAccount BIGINT, IN p_Delete TINYINT(1), IN p_IDsMembros VARCHAR(4000), IN p_XMLResps TEXT)
BEGIN
    DECLARE v_Novo TINYINT(1) DEFAULT NOT EXISTS (SELECT 1 FROM HD_Grupos WHERE IDGrupo = p_IDGrupo);
    DECLARE v_IDGrupo INT DEFAULT p_IDGrupo;
    DECLARE v_Resps VARCHAR(4000) DEFAULT REPLACE(TRIM(ExtractValue(IFNULL(p_XMLResps, '<ROOT/>'), '/ROOT/IDR/IDACCOUNT')), ' ', ',');
    CALL uspAdminSetGrupos(p_IDGrupo, p_Descricao, p_IDsQueues, p_IDAccount, p_Delete);
    IF IFNULL(p_Delete, 0) = 0 THEN
        IF v_Novo THEN
            SET v_IDGrupo = LAST_INSERT_ID();
        END IF;
        CALL uspAdminSetGrupoMembros(v_IDGrupo, p_IDsMembros, p_IDAccount);
        DELETE FROM HD_GruposResponsaveis WHERE IDGrupo = v_IDGrupo AND FIND_IN_SET(IDAccount, v_Resps) = 0;
        INSERT IGNORE INTO HD_GruposResponsaveis (IDGrupo, IDAccount)
        SELECT v_IDGrupo, a.IDAccount FROM AdminAccount a WHERE a.IsGroup = 0 AND FIND_IN_SET(a.IDAccount, v_Resps) > 0;
    END IF;
END //

-- O responsável do grupo passa a ser só esta conta.
DROP PROCEDURE IF EXISTS uspAdminSetGrupoResponsavel //
CREATE PROCEDURE uspAdminSetGrupoResponsavel(IN p_IDGrupo INT, IN p_IDAccountResponsavel BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM HD_Grupos WHERE IDGrupo = p_IDGrupo) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O grupo não existe.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM AdminAccount WHERE IDAccount = p_IDAccountResponsavel AND IsGroup = 0) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O responsável não existe.';
    END IF;
    DELETE FROM HD_GruposResponsaveis WHERE IDGrupo = p_IDGrupo AND IDAccount <> p_IDAccountResponsavel;
    INSERT IGNORE INTO HD_GruposResponsaveis (IDGrupo, IDAccount) VALUES (p_IDGrupo, p_IDAccountResponsavel);
END //

-- Membros de um grupo (por id ou pela descrição).
DROP PROCEDURE IF EXISTS uspAdminGetColaboradoresGrupo //
CREATE PROCEDURE uspAdminGetColaboradoresGrupo(IN p_IDGrupo INT)
BEGIN
    SELECT a.IDAccount, a.Account, a.Description AS Nome, a.Email,
           EXISTS (SELECT 1 FROM HD_GruposResponsaveis r WHERE r.IDGrupo = m.IDGrupo AND r.IDAccount = m.IDAccount) AS Responsavel
    FROM HD_GruposMembros m JOIN AdminAccount a ON a.IDAccount = m.IDAccount
    WHERE m.IDGrupo = p_IDGrupo AND a.Desactivado = 0
    ORDER BY a.Description;
END //

DROP PROCEDURE IF EXISTS uspAdminGetColaboradoresGrupoDesc //
CREATE PROCEDURE uspAdminGetColaboradoresGrupoDesc(IN p_Descricao VARCHAR(100))
BEGIN
    SELECT g.IDGrupo, a.IDAccount, a.Account, a.Description AS Nome, a.Email,
           EXISTS (SELECT 1 FROM HD_GruposResponsaveis r WHERE r.IDGrupo = m.IDGrupo AND r.IDAccount = m.IDAccount) AS Responsavel
    FROM HD_Grupos g JOIN HD_GruposMembros m ON m.IDGrupo = g.IDGrupo JOIN AdminAccount a ON a.IDAccount = m.IDAccount
    WHERE g.Descricao = p_Descricao AND a.Desactivado = 0
    ORDER BY a.Description;
END //

-- Responsáveis de um grupo.
DROP PROCEDURE IF EXISTS uspAdminGetColabResponsavelGrupo //
CREATE PROCEDURE uspAdminGetColabResponsavelGrupo(IN p_IDGrupo INT)
BEGIN
    SELECT a.IDAccount, a.Account, a.Description AS Nome, a.Email
    FROM HD_GruposResponsaveis r JOIN AdminAccount a ON a.IDAccount = r.IDAccount
    WHERE r.IDGrupo = p_IDGrupo
    ORDER BY a.Description;
END //

-- Colegas da conta (membros dos grupos da conta) a quem o ticket pode passar: sem a própria conta
-- nem a que já tem o ticket atribuído.
DROP PROCEDURE IF EXISTS uspAdminGetOutrosColabPorTicket //
CREATE PROCEDURE uspAdminGetOutrosColabPorTicket(IN p_IDTicket BIGINT, IN p_IDAccount BIGINT)
BEGIN
    DECLARE v_Atribuido BIGINT;
    IF NOT EXISTS (SELECT 1 FROM WFPedido WHERE IDPedido = p_IDTicket) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O ticket não existe.';
    END IF;
    SET v_Atribuido = (SELECT IDAccountAtribuicao FROM WFPedido WHERE IDPedido = p_IDTicket);
    SELECT DISTINCT a.IDAccount, a.Account, a.Description AS Nome, a.Email
    FROM HD_GruposMembros eu
    JOIN HD_GruposMembros m ON m.IDGrupo = eu.IDGrupo
    JOIN AdminAccount a ON a.IDAccount = m.IDAccount
    WHERE eu.IDAccount = p_IDAccount AND m.IDAccount <> p_IDAccount
      AND (v_Atribuido IS NULL OR m.IDAccount <> v_Atribuido) AND a.Desactivado = 0
    ORDER BY a.Description;
END //

-- Filas, com o número de destinos.
DROP PROCEDURE IF EXISTS uspAdminGetQueues //
CREATE PROCEDURE uspAdminGetQueues()
BEGIN
    SELECT q.IDQueue, q.Descricao, (SELECT COUNT(*) FROM HD_Destinos d WHERE d.IDQueue = q.IDQueue) AS NumDestinos
    FROM HD_Queues q
    ORDER BY q.Descricao;
END //

DROP PROCEDURE IF EXISTS uspAdminGetQueuesGrupo //
CREATE PROCEDURE uspAdminGetQueuesGrupo(IN p_IDGrupo INT)
BEGIN
    SELECT q.IDQueue, q.Descricao
    FROM HD_GruposQueues gq JOIN HD_Queues q ON q.IDQueue = gq.IDQueue
    WHERE gq.IDGrupo = p_IDGrupo
    ORDER BY q.Descricao;
END //

-- Grava ou apaga uma fila; uma fila com destinos não se apaga.
DROP PROCEDURE IF EXISTS uspAdminSetQueues //
CREATE PROCEDURE uspAdminSetQueues(IN p_IDQueue INT, IN p_Descricao VARCHAR(100), IN p_IDAccount BIGINT, IN p_Delete TINYINT(1))
BEGIN
    IF p_Delete = 1 THEN
        IF EXISTS (SELECT 1 FROM HD_Destinos WHERE IDQueue = p_IDQueue) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A fila tem destinos: apague-os primeiro.';
        END IF;
        DELETE FROM HD_Queues WHERE IDQueue = p_IDQueue;
    ELSEIF EXISTS (SELECT 1 FROM HD_Queues WHERE IDQueue = p_IDQueue) THEN
        UPDATE HD_Queues SET Descricao = p_Descricao, IDAccountUpdate = p_IDAccount, DataUpdate = NOW() WHERE IDQueue = p_IDQueue;
    ELSE
        INSERT INTO HD_Queues (Descricao, IDAccountUpdate, DataUpdate) VALUES (p_Descricao, p_IDAccount, NOW());
    END IF;
END //

DROP PROCEDURE IF EXISTS uspAdminGetDestinos //
CREATE PROCEDURE uspAdminGetDestinos()
BEGIN
    SELECT d.IDDestino, d.Descricao, d.IDQueue, q.Descricao AS Queue
    FROM HD_Destinos d JOIN HD_Queues q ON q.IDQueue = d.IDQueue
    ORDER BY d.Descricao;
END //

DROP PROCEDURE IF EXISTS uspAdminSetDestinos //
CREATE PROCEDURE uspAdminSetDestinos(IN p_IDDestino INT, IN p_IDQueue INT, IN p_Descricao VARCHAR(100),
    IN p_IDAccount BIGINT, IN p_Delete TINYINT(1))
BEGIN
    IF p_Delete = 1 THEN
        DELETE FROM HD_Destinos WHERE IDDestino = p_IDDestino;
    ELSE
        IF NOT EXISTS (SELECT 1 FROM HD_Queues WHERE IDQueue = p_IDQueue) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A fila do destino não existe.';
        END IF;
        IF EXISTS (SELECT 1 FROM HD_Destinos WHERE IDDestino = p_IDDestino) THEN
            UPDATE HD_Destinos SET Descricao = p_Descricao, IDQueue = p_IDQueue, IDAccountUpdate = p_IDAccount, DataUpdate = NOW()
            WHERE IDDestino = p_IDDestino;
        ELSE
            INSERT INTO HD_Destinos (Descricao, IDQueue, IDAccountUpdate, DataUpdate) VALUES (p_Descricao, p_IDQueue, p_IDAccount, NOW());
        END IF;
    END IF;
END //

DROP PROCEDURE IF EXISTS uspAdminGetFAQCategorias //
CREATE PROCEDURE uspAdminGetFAQCategorias()
BEGIN
    SELECT IDCategoria, Descricao FROM HD_FAQCategorias ORDER BY Descricao;
END //

DROP PROCEDURE IF EXISTS uspAdminSetFAQCategorias //
CREATE PROCEDURE uspAdminSetFAQCategorias(IN p_IDCategoria INT, IN p_Descricao VARCHAR(100), IN p_IDAccount BIGINT, IN p_Delete TINYINT(1))
BEGIN
    IF p_Delete = 1 THEN
        DELETE FROM HD_FAQCategorias WHERE IDCategoria = p_IDCategoria;
    ELSEIF EXISTS (SELECT 1 FROM HD_FAQCategorias WHERE IDCategoria = p_IDCategoria) THEN
        UPDATE HD_FAQCategorias SET Descricao = p_Descricao, IDAccountUpdate = p_IDAccount, DataUpdate = NOW() WHERE IDCategoria = p_IDCategoria;
    ELSE
        INSERT INTO HD_FAQCategorias (Descricao, IDAccountUpdate, DataUpdate) VALUES (p_Descricao, p_IDAccount, NOW());
    END IF;
END //

DROP PROCEDURE IF EXISTS uspAdminSelectTiposTickets //
CREATE PROCEDURE uspAdminSelectTiposTickets(IN p_ApenasActivos TINYINT(1))
BEGIN
    SELECT IDTipoTicket, Descricao, Activo
    FROM HD_TiposTickets
    WHERE IFNULL(p_ApenasActivos, 0) = 0 OR Activo = 1
    ORDER BY Descricao;
END //

-- Apagar um tipo de ticket desactiva-o.
DROP PROCEDURE IF EXISTS uspAdminSetTipoTicket //
CREATE PROCEDURE uspAdminSetTipoTicket(IN p_IDTipoTicket INT, IN p_Descricao VARCHAR(100), IN p_IDAccount BIGINT, IN p_Delete TINYINT(1))
BEGIN
    IF p_Delete = 1 THEN
        UPDATE HD_TiposTickets SET Activo = 0, IDAccountUpdate = p_IDAccount, DataUpdate = NOW() WHERE IDTipoTicket = p_IDTipoTicket;
    ELSEIF EXISTS (SELECT 1 FROM HD_TiposTickets WHERE IDTipoTicket = p_IDTipoTicket) THEN
        UPDATE HD_TiposTickets SET Descricao = p_Descricao, Activo = 1, IDAccountUpdate = p_IDAccount, DataUpdate = NOW()
        WHERE IDTipoTicket = p_IDTipoTicket;
    ELSE
        INSERT INTO HD_TiposTickets (Descricao, Activo, IDAccountUpdate, DataUpdate) VALUES (p_Descricao, 1, p_IDAccount, NOW());
    END IF;
END //

-- Permissões de uma conta sobre os passos e as transições do workflow ---------------------------

-- Passos (de um passo, ou de todos) com as permissões da conta (0 onde não tem); sem conta, as
-- permissões gravadas de todas as contas.
DROP PROCEDURE IF EXISTS uspAdminSelectPermissoesPassos2 //
CREATE PROCEDURE uspAdminSelectPermissoesPassos2(IN p_IDAccount BIGINT, IN p_IDPasso BIGINT)
BEGIN
    SELECT p.IDPasso, p.Descricao AS Passo, p.IDProcesso, pr.Descricao AS Processo, a.IDAccount, a.Account,
           IFNULL(pp.Ler, 0) AS Ler, IFNULL(pp.Escrever, 0) AS Escrever
    FROM WFPasso p
    JOIN WFProcesso pr ON pr.IDProcesso = p.IDProcesso
    JOIN AdminAccount a ON a.IDAccount = p_IDAccount
        OR (p_IDAccount IS NULL AND a.IDAccount IN (SELECT x.IDAccount FROM WFPassoPermissao x WHERE x.IDPasso = p.IDPasso))
    LEFT JOIN WFPassoPermissao pp ON pp.IDPasso = p.IDPasso AND pp.IDAccount = a.IDAccount
    WHERE p_IDPasso IS NULL OR p.IDPasso = p_IDPasso
    ORDER BY pr.Descricao, p.IDPasso, a.Account;
END //

DROP PROCEDURE IF EXISTS uspAdminInsertUpdatePermissaoPasso2 //
CREATE PROCEDURE uspAdminInsertUpdatePermissaoPasso2(IN p_IDPasso BIGINT, IN p_IDAccount BIGINT, IN p_Ler TINYINT(1), IN p_Escrever TINYINT(1))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WFPasso WHERE IDPasso = p_IDPasso) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O passo não existe.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM AdminAccount WHERE IDAccount = p_IDAccount) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A conta não existe.';
    END IF;
    INSERT INTO WFPassoPermissao (IDPasso, IDAccount, Ler, Escrever)
    VALUES (p_IDPasso, p_IDAccount, IFNULL(p_Ler, 0), IFNULL(p_Escrever, 0))
    ON DUPLICATE KEY UPDATE Ler = IFNULL(p_Ler, 0), Escrever = IFNULL(p_Escrever, 0);
END //

-- Transições (filtradas pelos passos dados) com a permissão de execução da conta.
DROP PROCEDURE IF EXISTS uspAdminSelectPermissoesTransicoes2 //
CREATE PROCEDURE uspAdminSelectPermissoesTransicoes2(IN p_IDAccount BIGINT, IN p_IDPassoDe BIGINT, IN p_IDPassoPara BIGINT)
BEGIN
    SELECT t.IDPassoDe, de.Descricao AS PassoDe, t.IDPassoPara, para.Descricao AS PassoPara, t.Resposta,
           a.IDAccount, a.Account, IFNULL(tp.Executar, 0) AS Executar
    FROM WFTransicao t
    JOIN WFPasso de ON de.IDPasso = t.IDPassoDe
    JOIN WFPasso para ON para.IDPasso = t.IDPassoPara
    JOIN AdminAccount a ON a.IDAccount = p_IDAccount
        OR (p_IDAccount IS NULL AND a.IDAccount IN (SELECT x.IDAccount FROM WFTransicaoPermissao x
                                                   WHERE x.IDPassoDe = t.IDPassoDe AND x.IDPassoPara = t.IDPassoPara))
    LEFT JOIN WFTransicaoPermissao tp ON tp.IDAccount = a.IDAccount AND tp.IDPassoDe = t.IDPassoDe AND tp.IDPassoPara = t.IDPassoPara
    WHERE (p_IDPassoDe IS NULL OR t.IDPassoDe = p_IDPassoDe) AND (p_IDPassoPara IS NULL OR t.IDPassoPara = p_IDPassoPara)
    ORDER BY t.IDPassoDe, t.IDPassoPara, a.Account;
END //

DROP PROCEDURE IF EXISTS uspAdminInsertUpdatePermissaoTransicao2 //
CREATE PROCEDURE uspAdminInsertUpdatePermissaoTransicao2(IN p_IDAccount BIGINT, IN p_IDPassoDe BIGINT, IN p_IDPassoPara BIGINT, IN p_Executar TINYINT(1))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM WFTransicao WHERE IDPassoDe = p_IDPassoDe AND IDPassoPara = p_IDPassoPara) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A transição não existe.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM AdminAccount WHERE IDAccount = p_IDAccount) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A conta não existe.';
    END IF;
    INSERT INTO WFTransicaoPermissao (IDAccount, IDPassoDe, IDPassoPara, Executar)
    VALUES (p_IDAccount, p_IDPassoDe, p_IDPassoPara, IFNULL(p_Executar, 0))
    ON DUPLICATE KEY UPDATE Executar = IFNULL(p_Executar, 0);
END //

-- Séries de numeração e logs ---------------------------------------------------------------------

DROP PROCEDURE IF EXISTS uspAdminGetCodigosSeries //
CREATE PROCEDURE uspAdminGetCodigosSeries()
BEGIN
    SELECT c.Codigo, c.Descricao, (SELECT COUNT(*) FROM AdminSeries s WHERE s.Codigo = c.Codigo) AS NumSeries
    FROM AdminCodigosSeries c
    ORDER BY c.Codigo;
END //

DROP PROCEDURE IF EXISTS uspAdminGetSeries //
CREATE PROCEDURE uspAdminGetSeries()
BEGIN
    SELECT s.Codigo, c.Descricao, s.Ano, s.Param1, s.Param2, s.Numero, s.DataUpdate, s.IDAccountUpdate, a.Account AS AccountUpdate
    FROM AdminSeries s
    JOIN AdminCodigosSeries c ON c.Codigo = s.Codigo
    LEFT JOIN AdminAccount a ON a.IDAccount = s.IDAccountUpdate
    ORDER BY s.Codigo, s.Ano DESC, s.Param1, s.Param2;
END //

-- Acerta o último número de uma série (código, ano e parâmetros; cria-a se não existe). Um código
-- desconhecido, um número negativo ou abaixo do último já atribuído é recusado com o texto em p_Erro.
DROP PROCEDURE IF EXISTS uspAdminSetSerie //
CREATE PROCEDURE uspAdminSetSerie(IN p_Codigo VARCHAR(20), IN p_Ano INT, IN p_Param1 VARCHAR(50), IN p_Param2 VARCHAR(50),
    IN p_Numero BIGINT, IN p_IDAccount BIGINT, OUT p_Erro VARCHAR(255))
BEGIN
    DECLARE v_Actual BIGINT;
    SET p_Erro = NULL;
    SET v_Actual = (SELECT Numero FROM AdminSeries
                    WHERE Codigo = p_Codigo AND Ano = p_Ano AND Param1 = IFNULL(p_Param1, '') AND Param2 = IFNULL(p_Param2, ''));
    IF NOT EXISTS (SELECT 1 FROM AdminCodigosSeries WHERE Codigo = p_Codigo) THEN
        SET p_Erro = CONCAT('O código de série ', IFNULL(p_Codigo, ''), ' não existe.');
    ELSEIF p_Numero IS NULL OR p_Numero < 0 THEN
        SET p_Erro = 'O número da série não pode ser negativo.';
    ELSEIF p_Numero < v_Actual THEN
        SET p_Erro = CONCAT('O número ', p_Numero, ' é inferior ao último número já atribuído na série (', v_Actual, ').');
    ELSE
        INSERT INTO AdminSeries (Codigo, Ano, Param1, Param2, Numero, IDAccountUpdate, DataUpdate)
        VALUES (p_Codigo, p_Ano, IFNULL(p_Param1, ''), IFNULL(p_Param2, ''), p_Numero, p_IDAccount, NOW())
        ON DUPLICATE KEY UPDATE Numero = p_Numero, IDAccountUpdate = p_IDAccount, DataUpdate = NOW();
    END IF;
END //

-- Logs de uma aplicação (todas com IDApplication <= 0), de um tipo (todos sem código), os mais recentes primeiro.
DROP PROCEDURE IF EXISTS uspAdminGetLogs //
CREATE PROCEDURE uspAdminGetLogs(IN p_IDApplication INT, IN p_CodLogType VARCHAR(20))
BEGIN
    SELECT l.IDLog, t.CodLogType, l.DataInicio, l.DataFim, l.IDApplication, l.IDEmpresa, l.IDFilial, l.IDAccount,
           a.Account, l.Source, l.Message, l.Observacoes, l.IP, l.MachineName
    FROM AdminLog l
    JOIN AdminLogType t ON t.IDLogType = l.IDLogType
    LEFT JOIN AdminAccount a ON a.IDAccount = l.IDAccount
    WHERE (IFNULL(p_IDApplication, 0) <= 0 OR l.IDApplication = p_IDApplication)
      AND (IFNULL(p_CodLogType, '') = '' OR t.CodLogType = p_CodLogType)
    ORDER BY l.DataInicio DESC, l.IDLog DESC
    LIMIT 1000;
END //

-- Organização: filiais, agências, postos, núcleos e centros de custo ----------------------------

-- 1 quando o utilizador ainda não tem agência e há agências nas suas filiais.
DROP PROCEDURE IF EXISTS uspAdminUserTemAgencia //
CREATE PROCEDURE uspAdminUserTemAgencia(IN p_IDAccount BIGINT)
BEGIN
    SELECT (NOT EXISTS (SELECT 1 FROM AdminColaborador k WHERE k.IDAccount = p_IDAccount AND k.IDAgencia IS NOT NULL)
            AND EXISTS (SELECT 1 FROM AdminAccountEmpresaFilial f
                        JOIN AdminAgencia g ON g.IDEmpresa = f.IDEmpresa AND g.IDFilial = f.IDFilial
                        WHERE f.IDAccount = p_IDAccount)) AS PrecisaSeleccionarAgencia;
END //

DROP PROCEDURE IF EXISTS uspAdminGetAgenciasPorFilial //
CREATE PROCEDURE uspAdminGetAgenciasPorFilial(IN p_IDFilial INT)
BEGIN
    SELECT g.IDAgencia, g.Agencia, g.IDEmpresa, g.IDFilial, f.Filial
    FROM AdminAgencia g JOIN AdminFilial f ON f.IDEmpresa = g.IDEmpresa AND f.IDFilial = g.IDFilial
    WHERE g.IDFilial = p_IDFilial
    ORDER BY g.Agencia;
END //

DROP PROCEDURE IF EXISTS uspAdminSetAgenciaColaborador //
CREATE PROCEDURE uspAdminSetAgenciaColaborador(IN p_IDAccount BIGINT, IN p_IDAgencia BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM AdminAccount WHERE IDAccount = p_IDAccount AND IsGroup = 0) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O utilizador não existe.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM AdminAgencia WHERE IDAgencia = p_IDAgencia) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A agência não existe.';
    END IF;
    INSERT INTO AdminColaborador (IDAccount, IDAgencia) VALUES (p_IDAccount, p_IDAgencia)
    ON DUPLICATE KEY UPDATE IDAgencia = p_IDAgencia;
END //

DROP PROCEDURE IF EXISTS BCCS_GetCentrosCusto //
CREATE PROCEDURE BCCS_GetCentrosCusto()
BEGIN
    SELECT c.IDCentroCusto, c.CentroCusto, c.IDEmpresa, c.IDFilial, f.Filial
    FROM AdminCentroCusto c JOIN AdminFilial f ON f.IDEmpresa = c.IDEmpresa AND f.IDFilial = c.IDFilial
    ORDER BY c.CentroCusto;
END //

DROP PROCEDURE IF EXISTS BCCS_GetFiliais //
CREATE PROCEDURE BCCS_GetFiliais()
BEGIN
    SELECT f.IDEmpresa, e.Empresa, f.IDFilial, f.Filial, f.Morada, f.Contacto
    FROM AdminFilial f JOIN AdminEmpresa e ON e.IDEmpresa = f.IDEmpresa
    ORDER BY e.Empresa, f.Filial;
END //

DROP PROCEDURE IF EXISTS AdminGetFiliaisEmpresa //
CREATE PROCEDURE AdminGetFiliaisEmpresa(IN p_IDEmpresa INT)
BEGIN
    SELECT f.IDFilial, f.Filial, f.Morada, f.Contacto
    FROM AdminFilial f
    WHERE f.IDEmpresa = p_IDEmpresa
    ORDER BY f.Filial;
END //

-- Filiais e os seus núcleos.
DROP PROCEDURE IF EXISTS AdminGetFiliaisNucleos //
CREATE PROCEDURE AdminGetFiliaisNucleos()
BEGIN
    SELECT f.IDEmpresa, f.IDFilial, f.Filial, n.IDNucleo, n.Nucleo
    FROM AdminFilial f JOIN AdminNucleo n ON n.IDEmpresa = f.IDEmpresa AND n.IDFilial = f.IDFilial
    ORDER BY f.Filial, n.Nucleo;
END //

-- Núcleos e os seus utilizadores.
DROP PROCEDURE IF EXISTS spt_GetNucleosUtilizadores //
CREATE PROCEDURE spt_GetNucleosUtilizadores()
BEGIN
    SELECT n.IDNucleo, n.Nucleo, a.IDAccount, a.Account, a.Description AS Nome
    FROM AdminNucleo n
    JOIN AdminNucleoUtilizador u ON u.IDNucleo = n.IDNucleo
    JOIN AdminAccount a ON a.IDAccount = u.IDAccount
    ORDER BY n.Nucleo, a.Description;
END //

DROP PROCEDURE IF EXISTS AdminGetPostosPorFilial //
CREATE PROCEDURE AdminGetPostosPorFilial(IN p_IDFilial INT)
BEGIN
    SELECT p.IDPosto, p.Posto, p.IDFilial, (SELECT COUNT(*) FROM AdminPostoUtilizador u WHERE u.IDPosto = p.IDPosto) AS NumUtilizadores
    FROM AdminPosto p
    WHERE p.IDFilial = p_IDFilial
    ORDER BY p.Posto;
END //

-- Cria (sem IDPosto) ou altera um posto da filial.
DROP PROCEDURE IF EXISTS AdminAddPostoFilial //
CREATE PROCEDURE AdminAddPostoFilial(IN p_IDFilial INT, IN p_IDPosto INT, IN p_Descricao VARCHAR(100))
BEGIN
    DECLARE v_IDEmpresa INT DEFAULT (SELECT MIN(IDEmpresa) FROM AdminFilial WHERE IDFilial = p_IDFilial);
    IF v_IDEmpresa IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A filial não existe.';
    END IF;
    IF IFNULL(TRIM(p_Descricao), '') = '' THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A descrição do posto é obrigatória.';
    END IF;
    IF EXISTS (SELECT 1 FROM AdminPosto WHERE IDPosto = p_IDPosto) THEN
        UPDATE AdminPosto SET IDEmpresa = v_IDEmpresa, IDFilial = p_IDFilial, Posto = p_Descricao WHERE IDPosto = p_IDPosto;
    ELSE
        INSERT INTO AdminPosto (IDEmpresa, IDFilial, Posto) VALUES (v_IDEmpresa, p_IDFilial, p_Descricao);
    END IF;
END //

-- Utilizadores das filiais (AdminAccountEmpresaFilial).
DROP PROCEDURE IF EXISTS AdminGetUtilizadoresPorFilial //
CREATE PROCEDURE AdminGetUtilizadoresPorFilial(IN p_IDFilial INT)
BEGIN
    SELECT DISTINCT a.IDAccount, a.Account, a.Description AS Nome, a.Email
    FROM AdminAccountEmpresaFilial f JOIN AdminAccount a ON a.IDAccount = f.IDAccount
    WHERE f.IDFilial = p_IDFilial AND a.IsGroup = 0 AND a.Desactivado = 0
    ORDER BY a.Description;
END //

DROP PROCEDURE IF EXISTS AdminGetUtilizadoresPorPosto //
CREATE PROCEDURE AdminGetUtilizadoresPorPosto(IN p_IDPosto INT)
BEGIN
    SELECT a.IDAccount, a.Account, a.Description AS Nome, a.Email
    FROM AdminPostoUtilizador u JOIN AdminAccount a ON a.IDAccount = u.IDAccount
    WHERE u.IDPosto = p_IDPosto
    ORDER BY a.Description;
END //

-- Os utilizadores do posto passam a ser os do XML (cada IDACCOUNT, p.ex.
-- <ROOT><UTILIZADOR><IDACCOUNT>n</IDACCOUNT></UTILIZADOR>...</ROOT>).
DROP PROCEDURE IF EXISTS AdminSaveUtilizadoresPorPosto //
CREATE PROCEDURE AdminSaveUtilizadoresPorPosto(IN p_IDPosto INT, IN p_XMLUtilizadores TEXT)
BEGIN
    DECLARE v_IDs VARCHAR(4000) DEFAULT REPLACE(TRIM(ExtractValue(IFNULL(p_XMLUtilizadores, '<ROOT/>'), '//IDACCOUNT')), ' ', ',');
    IF NOT EXISTS (SELECT 1 FROM AdminPosto WHERE IDPosto = p_IDPosto) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O posto não existe.';
    END IF;
    DELETE FROM AdminPostoUtilizador WHERE IDPosto = p_IDPosto AND FIND_IN_SET(IDAccount, v_IDs) = 0;
    INSERT IGNORE INTO AdminPostoUtilizador (IDPosto, IDAccount)
    SELECT p_IDPosto, a.IDAccount FROM AdminAccount a WHERE a.IsGroup = 0 AND FIND_IN_SET(a.IDAccount, v_IDs) > 0;
END //

DROP PROCEDURE IF EXISTS AdminGetPostosPorUtilizador //
CREATE PROCEDURE AdminGetPostosPorUtilizador(IN p_IDAccount BIGINT)
BEGIN
    SELECT p.IDPosto, p.Posto, p.IDFilial, f.Filial
    FROM AdminPostoUtilizador u
    JOIN AdminPosto p ON p.IDPosto = u.IDPosto
    JOIN AdminFilial f ON f.IDEmpresa = p.IDEmpresa AND f.IDFilial = p.IDFilial
    WHERE u.IDAccount = p_IDAccount
    ORDER BY p.Posto;
END //

-- Preferências de facturação e serviços ----------------------------------------------------------

DROP PROCEDURE IF EXISTS ADSL_UserPodeCriarNumsServico //
CREATE PROCEDURE ADSL_UserPodeCriarNumsServico(IN p_IDAccount BIGINT)
BEGIN
    SELECT IFNULL((SELECT PodeCriarNumsServico FROM AdminColaborador WHERE IDAccount = p_IDAccount), 0) AS PodeCriarNumsServico;
END //

DROP PROCEDURE IF EXISTS uspUserPodeEvitarCriacaoFactura //
CREATE PROCEDURE uspUserPodeEvitarCriacaoFactura(IN p_IDAccount BIGINT)
BEGIN
    SELECT IFNULL((SELECT PodeEvitarCriacaoFactura FROM AdminColaborador WHERE IDAccount = p_IDAccount), 0) AS PodeEvitarCriacaoFactura;
END //

-- O cliente do ticket (a conta que o criou) passa a não ter factura criada.
DROP PROCEDURE IF EXISTS uspSetClienteSemCriacaoFactura //
CREATE PROCEDURE uspSetClienteSemCriacaoFactura(IN p_IDTicket BIGINT)
BEGIN
    DECLARE v_IDAccount BIGINT DEFAULT (SELECT IDAccountCriacao FROM WFPedido WHERE IDPedido = p_IDTicket);
    IF v_IDAccount IS NULL OR NOT EXISTS (SELECT 1 FROM AdminAccount WHERE IDAccount = v_IDAccount) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O ticket não existe ou não tem cliente.';
    END IF;
    INSERT INTO AdminCliente (IDAccount, SemCriacaoFactura) VALUES (v_IDAccount, 1)
    ON DUPLICATE KEY UPDATE SemCriacaoFactura = 1;
END //

DELIMITER ;
