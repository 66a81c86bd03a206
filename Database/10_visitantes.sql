-- Procedimentos dos ecrãs de visitante: ajuda, registo de candidato, nova password, login.
USE inscricoes;
SET NAMES utf8mb4 COLLATE utf8mb4_unicode_ci;

DELIMITER //

-- Texto de ajuda de um ecrã (HelperName = título do ecrã); sem texto, uma linha a dizê-lo.
DROP PROCEDURE IF EXISTS EX_GetHelperContext //
CREATE PROCEDURE EX_GetHelperContext(IN p_HelperName VARCHAR(100), IN p_HelperContext VARCHAR(100))
BEGIN
    SELECT HelperHTML
    FROM Helper
    WHERE HelperName = p_HelperName AND HelperContext = IFNULL(p_HelperContext, '')
    UNION ALL
    SELECT '<p>Não existe ajuda para este ecrã.</p>' FROM DUAL
    WHERE NOT EXISTS (SELECT 1 FROM Helper WHERE HelperName = p_HelperName AND HelperContext = IFNULL(p_HelperContext, ''));
END //

-- Empresa e filial pelo nome da filial.
DROP PROCEDURE IF EXISTS EX_GetIDEmpresa //
CREATE PROCEDURE EX_GetIDEmpresa(IN p_Filial VARCHAR(100))
BEGIN
    SELECT IDEmpresa, IDFilial FROM AdminFilial WHERE Filial = p_Filial ORDER BY IDEmpresa, IDFilial;
END //

-- Valor por omissão pelo nome (NULL quando não existe).
DROP PROCEDURE IF EXISTS GEC_SELECT_GetValorDefault //
CREATE PROCEDURE GEC_SELECT_GetValorDefault(IN p_NomeDefault VARCHAR(50), OUT p_ValorDefault VARCHAR(255))
BEGIN
    SET p_ValorDefault = (SELECT ValorDefault FROM ValoresDefault WHERE NomeDefault = p_NomeDefault);
END //

-- Lista de uma combo (TipoDados = CustomComponents.TD), filtrada pelo valor da combo pai quando é dado:
-- as listas com tabela própria lêem-na (só as linhas activas), as outras a tabela DropDowns.
DROP PROCEDURE IF EXISTS GEC_Select_DropDowns //
CREATE PROCEDURE GEC_Select_DropDowns(IN p_TipoDados SMALLINT, IN p_ValorDependente VARCHAR(50))
BEGIN
    IF p_TipoDados = 5 THEN
        SELECT IDEmpresa AS ID, Empresa AS Texto FROM AdminEmpresa ORDER BY Empresa;
    ELSEIF p_TipoDados = 23 THEN
        SELECT IDAccount AS ID, Description AS Texto FROM AdminAccount
        WHERE IsGroup = 0 AND Desactivado = 0 ORDER BY Description;
    ELSEIF p_TipoDados = 52 THEN
        SELECT IDFilial AS ID, Filial AS Texto FROM AdminFilial
        WHERE p_ValorDependente IS NULL OR IDEmpresa = p_ValorDependente ORDER BY Filial;
    ELSEIF p_TipoDados = 16 THEN
        WITH RECURSIVE a (n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM a WHERE n < 4)
        SELECT YEAR(CURDATE()) + n AS ID, CAST(YEAR(CURDATE()) + n AS CHAR) AS Texto FROM a ORDER BY ID;
    ELSEIF p_TipoDados = 17 THEN
        WITH RECURSIVE m (n) AS (SELECT 1 UNION ALL SELECT n + 1 FROM m WHERE n < 12)
        SELECT n AS ID, ELT(n, 'Janeiro', 'Fevereiro', 'Março', 'Abril', 'Maio', 'Junho', 'Julho', 'Agosto', 'Setembro',
                              'Outubro', 'Novembro', 'Dezembro') AS Texto FROM m ORDER BY ID;
    ELSEIF p_TipoDados IN (1, 21, 22, 67, 68) THEN
        SELECT IDDivisaoAdministrativa AS ID, Descricao AS Texto FROM DivisaoAdministrativa
        WHERE Nivel = CASE WHEN p_TipoDados IN (1, 68) THEN 1 WHEN p_TipoDados = 21 THEN 2 ELSE 3 END
          AND (p_ValorDependente IS NULL OR IDParent = p_ValorDependente)
        ORDER BY Descricao;
    ELSEIF p_TipoDados IN (2, 63) THEN
        SELECT IDTipoExame AS ID, Descricao AS Texto FROM TiposExame WHERE Estado = 1 ORDER BY Descricao;
    ELSEIF p_TipoDados = 3 THEN
        SELECT IDTipoMoeda AS ID, Descricao AS Texto FROM TiposMoeda WHERE Estado = 1 ORDER BY Descricao;
    ELSEIF p_TipoDados IN (4, 69) THEN
        SELECT IDDI AS ID, Descricao AS Texto FROM DocumentosIdentificacao WHERE Estado = 1 ORDER BY Descricao;
    ELSEIF p_TipoDados = 9 THEN
        SELECT IDImposto AS ID, Descricao AS Texto FROM Impostos WHERE Estado = 1 ORDER BY Descricao;
    ELSEIF p_TipoDados = 12 THEN
        SELECT IDPais AS ID, Pais AS Texto FROM Paises WHERE Estado = 1 ORDER BY Pais;
    ELSEIF p_TipoDados = 15 THEN
        SELECT IDTipoProva AS ID, Descricao AS Texto FROM TiposProva WHERE Estado = 1 ORDER BY Descricao;
    ELSEIF p_TipoDados = 18 THEN
        SELECT IDTiposEntidade AS ID, Descricao AS Texto FROM TiposEntidade WHERE Estado = 1 ORDER BY Descricao;
    ELSEIF p_TipoDados = 20 THEN
        SELECT IDPais AS ID, Nacionalidade AS Texto FROM Paises WHERE Estado = 1 AND Nacionalidade IS NOT NULL ORDER BY Nacionalidade;
    ELSEIF p_TipoDados = 24 THEN
        SELECT IDTipoRequerimento AS ID, Descricao AS Texto FROM TiposRequerimento WHERE Activo = 1 ORDER BY Descricao;
    ELSEIF p_TipoDados = 27 THEN
        SELECT IDProduto AS ID, Descricao AS Texto FROM ProdutosServicos WHERE Estado = 1 ORDER BY Descricao;
    ELSE
        SELECT ID, Texto FROM DropDowns
        WHERE TipoDados = p_TipoDados AND Estado = 1
          AND (p_ValorDependente IS NULL OR IDPai IS NULL OR IDPai = p_ValorDependente)
        ORDER BY Texto;
    END IF;
END //

-- Registo de candidato: conta inactiva (Account = e-mail, password cifrada como vem) com o token da
-- ligação de finalização. Um registo ainda por finalizar do mesmo e-mail é substituído.
DROP PROCEDURE IF EXISTS EX_InsereUserProvisorio //
CREATE PROCEDURE EX_InsereUserProvisorio(IN p_IDGrupo INT, IN p_Nome VARCHAR(200), IN p_Password VARCHAR(100),
                                         IN p_Email VARCHAR(200), IN p_Token VARCHAR(64))
BEGIN
    DECLARE v_IDAccount INT;

    IF NOT EXISTS (SELECT 1 FROM AdminAccount WHERE IDAccount = p_IDGrupo AND IsGroup = 1) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O grupo de utilizadores do registo não existe.';
    END IF;
    IF EXISTS (SELECT 1 FROM AdminAccount a
               WHERE (a.Account = p_Email OR a.Email = p_Email)
                 AND NOT EXISTS (SELECT 1 FROM RegistoProvisorio r WHERE r.IDAccount = a.IDAccount)) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Já existe uma conta registada com este e-mail.';
    END IF;

    SET v_IDAccount = (SELECT IDAccount FROM AdminAccount WHERE Account = p_Email);
    IF v_IDAccount IS NULL THEN
        INSERT INTO AdminAccount (Account, Description, Password, IsGroup, Email, Desactivado, IDEmpresaDefault, IDFilialDefault, DataPassword)
        SELECT p_Email, p_Nome, p_Password, 0, p_Email, 1, g.IDEmpresaDefault, g.IDFilialDefault, NOW()
        FROM AdminAccount g WHERE g.IDAccount = p_IDGrupo;
        SET v_IDAccount = LAST_INSERT_ID();
    ELSE
        UPDATE AdminAccount SET Description = p_Nome, Password = p_Password, DataPassword = NOW()
        WHERE IDAccount = v_IDAccount;
    END IF;

    REPLACE INTO RegistoProvisorio (IDAccount, Token, IDGrupo, DataRegisto) VALUES (v_IDAccount, p_Token, p_IDGrupo, NOW());
END //

-- Finalização do registo pela ligação: junta a conta ao grupo do registo e activa-a.
DROP PROCEDURE IF EXISTS EX_FinalizaRegistoCandidato //
CREATE PROCEDURE EX_FinalizaRegistoCandidato(IN p_Token VARCHAR(64))
BEGIN
    DECLARE v_IDAccount INT;
    DECLARE v_IDGrupo INT;

    SET v_IDAccount = (SELECT IDAccount FROM RegistoProvisorio WHERE Token = p_Token);
    SET v_IDGrupo = (SELECT IDGrupo FROM RegistoProvisorio WHERE Token = p_Token);
    IF v_IDAccount IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A ligação de finalização do registo é inválida ou já foi utilizada.';
    END IF;

    INSERT INTO AdminAccountGroup (IDAccount, IDGroup) VALUES (v_IDAccount, v_IDGrupo);
    UPDATE AdminAccount SET Desactivado = 0 WHERE IDAccount = v_IDAccount;
    DELETE FROM RegistoProvisorio WHERE IDAccount = v_IDAccount;
END //

-- Pedido de nova password: guarda o token da ligação para a conta activa deste e-mail.
DROP PROCEDURE IF EXISTS EX_ResetPassword //
CREATE PROCEDURE EX_ResetPassword(IN p_Email VARCHAR(200), IN p_Token VARCHAR(64))
BEGIN
    DECLARE v_IDAccount INT;

    SET v_IDAccount = (SELECT IDAccount FROM AdminAccount
                       WHERE Email = p_Email AND IsGroup = 0 AND Desactivado = 0
                       ORDER BY IDAccount LIMIT 1);
    IF v_IDAccount IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Não existe nenhuma conta activa com este e-mail.';
    END IF;

    REPLACE INTO PedidoResetPassword (IDAccount, Token, DataPedido) VALUES (v_IDAccount, p_Token, NOW());
END //

-- E-mail da conta de um pedido de nova password (a ligação continua a abrir o ecrã depois de usada).
DROP PROCEDURE IF EXISTS EX_GetUserMail //
CREATE PROCEDURE EX_GetUserMail(IN p_Token VARCHAR(64))
BEGIN
    DECLARE v_Email VARCHAR(200);

    SET v_Email = (SELECT a.Email FROM PedidoResetPassword r JOIN AdminAccount a ON a.IDAccount = r.IDAccount
                   WHERE r.Token = p_Token);
    IF v_Email IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A ligação para alterar a password é inválida.';
    END IF;

    SELECT v_Email AS Email;
END //

-- Alteração de password pelo e-mail: com a password antiga (cifrada) ou, com p_Estado 'Reset',
-- pelo pedido de nova password pendente, que fica marcado como usado.
DROP PROCEDURE IF EXISTS EX_AlterarPassword //
CREATE PROCEDURE EX_AlterarPassword(IN p_OldPassword VARCHAR(100), IN p_NewPassword VARCHAR(100),
                                    IN p_Email VARCHAR(200), IN p_Estado VARCHAR(20))
BEGIN
    DECLARE v_IDAccount INT;

    IF p_Estado = 'Reset' THEN
        SET v_IDAccount = (SELECT a.IDAccount FROM AdminAccount a JOIN PedidoResetPassword r ON r.IDAccount = a.IDAccount AND r.DataUso IS NULL
                           WHERE a.Email = p_Email AND a.IsGroup = 0 AND a.Desactivado = 0
                           ORDER BY a.IDAccount LIMIT 1);
        IF v_IDAccount IS NULL THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Não existe nenhum pedido de nova password pendente para este e-mail.';
        END IF;
        UPDATE PedidoResetPassword SET DataUso = NOW() WHERE IDAccount = v_IDAccount;
    ELSE
        SET v_IDAccount = (SELECT IDAccount FROM AdminAccount
                           WHERE Email = p_Email AND IsGroup = 0 AND Desactivado = 0
                           ORDER BY IDAccount LIMIT 1);
        IF v_IDAccount IS NULL THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Não existe nenhuma conta activa com este e-mail.';
        END IF;
        IF NOT EXISTS (SELECT 1 FROM AdminAccount WHERE IDAccount = v_IDAccount AND Password = p_OldPassword) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A password antiga está errada.';
        END IF;
    END IF;

    UPDATE AdminAccount SET Password = p_NewPassword, DataPassword = NOW() WHERE IDAccount = v_IDAccount;
END //

-- Nova password (cifrada como vem) do utilizador; devolve o número de contas alteradas.
DROP PROCEDURE IF EXISTS EX_AlterarPasswordUser //
CREATE PROCEDURE EX_AlterarPasswordUser(IN p_IDAccount INT, IN p_Password VARCHAR(100))
BEGIN
    DECLARE v_Linhas INT;

    SET v_Linhas = (SELECT COUNT(*) FROM AdminAccount WHERE IDAccount = p_IDAccount AND IsGroup = 0);
    UPDATE AdminAccount SET Password = p_Password, DataPassword = NOW() WHERE IDAccount = p_IDAccount AND IsGroup = 0;
    SELECT v_Linhas AS Linhas;
END //

-- Login, nome e e-mail do utilizador; devolve o número de contas alteradas.
DROP PROCEDURE IF EXISTS EX_UpdateUser //
CREATE PROCEDURE EX_UpdateUser(IN p_IDAccount INT, IN p_Login VARCHAR(200), IN p_Nome VARCHAR(200), IN p_Email VARCHAR(200))
BEGIN
    DECLARE v_Linhas INT;

    IF IFNULL(p_Login, '') = '' THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O login é obrigatório.';
    END IF;
    IF EXISTS (SELECT 1 FROM AdminAccount WHERE Account = p_Login AND IDAccount <> p_IDAccount) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Já existe outra conta com este login.';
    END IF;
    IF EXISTS (SELECT 1 FROM AdminAccount WHERE Email = p_Email AND IsGroup = 0 AND IDAccount <> p_IDAccount) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Já existe outra conta com este e-mail.';
    END IF;

    SET v_Linhas = (SELECT COUNT(*) FROM AdminAccount WHERE IDAccount = p_IDAccount AND IsGroup = 0);
    UPDATE AdminAccount SET Account = p_Login, Description = p_Nome, Email = p_Email
    WHERE IDAccount = p_IDAccount AND IsGroup = 0;
    SELECT v_Linhas AS Linhas;
END //

-- Entidade da conta (EntidadesCustomFactory.ValidaUserEntidade), -1 quando não tem.
DROP PROCEDURE IF EXISTS spt_ValidaUserEntidade //
CREATE PROCEDURE spt_ValidaUserEntidade(IN p_IDAccount INT, OUT p_iIDEntidade INT)
BEGIN
    SET p_iIDEntidade = IFNULL((SELECT IDEntidade FROM AccountEntidade WHERE IDAccount = p_IDAccount), -1);
END //

DELIMITER ;
