-- Procedimentos de entidades, contas e alterações de dados.
USE inscricoes;
SET NAMES utf8mb4;

-- Dados de uma entidade com os nomes das tabelas de referência, a morada de residência (P) e a de
-- contacto (A) com as suas divisões, e a carta de caçador mais recente (já emitida).
CREATE OR REPLACE VIEW V_EntidadesDados AS
SELECT e.IDEntidade, di.Descricao AS TipoDocumento, e.IDDI, e.NDocDI AS Ndoc1, e.BICheckDigit AS Ndoc2,
       e.DtEmissaoDI, e.LocalEmissaoDI, e.DtValidadeDI, e.NContribuinte, e.DtNascimento, e.NomeEntidade,
       pn.Nacionalidade, e.IDPaisNacionalidade, nu.Texto AS Nucleo, dp.IDNucleo,
       pp.Pais AS PaisMoradaP, e.IDPaisMoradaP, e.MoradaP, e.LocalidadeP, e.Sexo,
       CONCAT(cpp.CPostal1, '-', cpp.CPostal2) AS CodigoPostalP, IFNULL(e.CPostalP, e.CPEstrangeiroP) AS CPostalP,
       dp.Descricao AS Distrito, dp.IDDivisaoAdministrativa AS IDDistrito,
       cp.Descricao AS Concelho, cp.IDDivisaoAdministrativa AS IDConcelho,
       cpp.Descricao AS CPDescricaoP, IFNULL(e.CPostalPDesc, e.CPEstgPDesc) AS CPostalP_Desc,
       fp.Descricao AS Freguesia, fp.IDDivisaoAdministrativa AS IDFreguesia,
       e.CPEstrangeiroP, e.CPEstgPDesc, e.IDCodigoPostalP, e.IDServicoNucleo,
       cc.NCarta, cc.IDStatus, ec.Descricao AS EstadoCarta, cc.DataEmissao AS DataEmissaoCarta,
       cc.DataValidade AS DataValidadeCarta, e.Cargo,
       pa.Pais AS PaisMoradaA, e.IDPaisMoradaA, e.MoradaA, e.LocalidadeA,
       IFNULL(CONCAT(cpa.CPostal1, '-', cpa.CPostal2), e.CPostalA) AS CodigoPostalA,
       ca.Descricao AS ConcelhoA, IFNULL(cpa.Descricao, e.CPostalADesc) AS CPDescricaoA,
       e.Telefone1, e.NomeContacto1 AS NomeTelefone1, e.Telefone2, e.NomeContacto2 AS NomeTelefone2, e.Email,
       e.CPEstrangeiroA, e.CPEstgADesc, e.Fax, e.IDCodigoPostalA, e.IDDA2,
       da.IDDivisaoAdministrativa AS IDDistritoA, da.Descricao AS DistritoA,
       ca.IDDivisaoAdministrativa AS IDConcelhoA, fa.Descricao AS FreguesiaA, fa.IDDivisaoAdministrativa AS IDFreguesiaA,
       e.IdEmpresa, e.Eliminado
FROM Entidades e
LEFT JOIN DocumentosIdentificacao di ON di.IDDI = e.IDDI
LEFT JOIN Paises pn ON pn.IDPais = e.IDPaisNacionalidade
LEFT JOIN Paises pp ON pp.IDPais = e.IDPaisMoradaP
LEFT JOIN Paises pa ON pa.IDPais = e.IDPaisMoradaA
LEFT JOIN CodigosPostais cpp ON cpp.IDCodigoPostal = e.IDCodigoPostalP
LEFT JOIN CodigosPostais cpa ON cpa.IDCodigoPostal = e.IDCodigoPostalA
LEFT JOIN DivisaoAdministrativa fp ON fp.IDDivisaoAdministrativa = e.IDDA AND fp.Nivel = 3
LEFT JOIN DivisaoAdministrativa cp ON cp.IDDivisaoAdministrativa = fp.IDParent
LEFT JOIN DivisaoAdministrativa dp ON dp.IDDivisaoAdministrativa = cp.IDParent
LEFT JOIN DivisaoAdministrativa fa ON fa.IDDivisaoAdministrativa = e.IDDA2 AND fa.Nivel = 3
LEFT JOIN DivisaoAdministrativa ca ON ca.IDDivisaoAdministrativa = fa.IDParent
LEFT JOIN DivisaoAdministrativa da ON da.IDDivisaoAdministrativa = ca.IDParent
LEFT JOIN DropDowns nu ON nu.TipoDados = 58 AND nu.ID = dp.IDNucleo
LEFT JOIN CartasCacador cc ON cc.IDCartaCacador =
    (SELECT MAX(x.IDCartaCacador) FROM CartasCacador x
     WHERE x.IDEntidade = e.IDEntidade AND x.NCarta IS NOT NULL AND x.DataEmissao IS NOT NULL AND x.DataValidade IS NOT NULL)
LEFT JOIN EstadosCarta ec ON ec.IDStatus = cc.IDStatus;

-- Colunas das listas de pesquisa de entidades.
CREATE OR REPLACE VIEW V_EntidadesPesquisa AS
SELECT v.IDEntidade, v.NomeEntidade, v.NContribuinte, v.IDDI, v.TipoDocumento,
       v.Ndoc1 AS NDocDI, v.Ndoc2 AS BICheckDigit, v.DtNascimento, v.NCarta, v.EstadoCarta,
       v.MoradaP, v.LocalidadeP, v.CodigoPostalP, v.IDDistrito, v.Distrito, v.IDConcelho, v.Concelho,
       v.IDFreguesia, v.Freguesia, v.Email
FROM V_EntidadesDados v
WHERE v.Eliminado = 0;

DELIMITER //

-- Texto de um elemento de um XML (XPath), com as entidades de XML desfeitas; NULL se o elemento
-- não existe.
DROP FUNCTION IF EXISTS ENT_XmlValor //
CREATE FUNCTION ENT_XmlValor(p_Xml TEXT, p_Caminho VARCHAR(200)) RETURNS TEXT DETERMINISTIC
BEGIN
    IF p_Xml IS NULL OR ExtractValue(p_Xml, CONCAT('count(', p_Caminho, ')')) = 0 THEN
        RETURN NULL;
    END IF;
    RETURN REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(ExtractValue(p_Xml, p_Caminho),
        '&lt;', '<'), '&gt;', '>'), '&quot;', '"'), '&apos;', ''''), '&amp;', '&');
END //

-- Data de um texto: aaaa-mm-dd[Thh:mm:ss] ou dd-mm-aaaa / dd/mm/aaaa; NULL se vazio ou inválido.
DROP FUNCTION IF EXISTS ENT_Data //
CREATE FUNCTION ENT_Data(p_Texto VARCHAR(50)) RETURNS DATE DETERMINISTIC
BEGIN
    DECLARE EXIT HANDLER FOR SQLEXCEPTION RETURN NULL;
    SET p_Texto = TRIM(p_Texto);
    IF p_Texto REGEXP '^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}' THEN
        RETURN STR_TO_DATE(LEFT(p_Texto, 10), '%Y-%m-%d');
    ELSEIF p_Texto REGEXP '^[0-9]{1,2}[-/.][0-9]{1,2}[-/.][0-9]{4}' THEN
        RETURN STR_TO_DATE(REPLACE(REPLACE(SUBSTRING_INDEX(p_Texto, ' ', 1), '/', '-'), '.', '-'), '%d-%m-%Y');
    END IF;
    RETURN NULL;
END //

-- ---------------------------------------------------------------------------------------------
-- Leitura
-- ---------------------------------------------------------------------------------------------

-- Ficha da entidade: T0 identificação, moradas, contactos e carta; T1 inscrições; T2 as sessões de
-- exame de cada inscrição.
DROP PROCEDURE IF EXISTS EX_DevolveDadosEntidade //
CREATE PROCEDURE EX_DevolveDadosEntidade(IN p_IDEntidade BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Entidades WHERE IDEntidade = p_IDEntidade AND Eliminado = 0) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A entidade não existe.';
    END IF;
    SELECT v.*, NULL AS StatusInfraccoes FROM V_EntidadesDados v WHERE v.IDEntidade = p_IDEntidade;
    SELECT IDInscricao, DataRecepcao, RefInscricao, EntidadeRecepcao, IFNULL(IDEntidadeRecepcao, 0) AS IDEntidadeRecepcao,
           DataInscricao, IFNULL(SabeLer, 0) AS SabeLer, Ano
    FROM V_EntidadeInscricoes WHERE IDEntidade = p_IDEntidade ORDER BY IDInscricao;
    SELECT IDInscricao, Chamada, IDChamada, IDDistrito, Distrito, Epoca, IDEpoca, IDPlanoNacionalExames, IDTipoExame,
           IDTipoProva, TipoProva, TipoExame, DataExame, IDInscricaoExames, IDPlanoExame, MoradaExame, Estado
    FROM V_EntidadeInscricoesSessoes WHERE IDEntidade = p_IDEntidade ORDER BY IDInscricao, DataHoraExame;
END //

DROP PROCEDURE IF EXISTS DevolveDadosEntidade //
CREATE PROCEDURE DevolveDadosEntidade(IN p_IDEntidade BIGINT)
BEGIN
    CALL EX_DevolveDadosEntidade(p_IDEntidade);
END //

-- Entidade (T0) e os seus tipos (T1).
DROP PROCEDURE IF EXISTS GEC_SELECT_Entidade //
CREATE PROCEDURE GEC_SELECT_Entidade(IN p_IDEntidade BIGINT)
BEGIN
    SELECT * FROM V_EntidadesDados WHERE IDEntidade = p_IDEntidade;
    CALL GEC_SELECT_EntidadeTiposRelacao(p_IDEntidade);
END //

DROP PROCEDURE IF EXISTS USPSelectEntidade_New //
CREATE PROCEDURE USPSelectEntidade_New(IN p_IdEntidade INT)
BEGIN
    SELECT * FROM V_EntidadesDados WHERE IDEntidade = p_IdEntidade AND Eliminado = 0;
END //

-- Entidade (T0), as suas inscrições (T1) e sessões de exame (T2).
DROP PROCEDURE IF EXISTS GEC_SELECT_DevolveInscricao2 //
CREATE PROCEDURE GEC_SELECT_DevolveInscricao2(IN p_IdEntidade INT)
BEGIN
    SELECT * FROM V_EntidadesDados WHERE IDEntidade = p_IdEntidade;
    SELECT * FROM V_EntidadeInscricoes WHERE IDEntidade = p_IdEntidade ORDER BY IDInscricao;
    SELECT * FROM V_EntidadeInscricoesSessoes WHERE IDEntidade = p_IdEntidade ORDER BY IDInscricao, DataHoraExame;
END //

-- Morada de residência actual, com distrito, concelho e freguesia.
DROP PROCEDURE IF EXISTS ENT_GetMoradaActual //
CREATE PROCEDURE ENT_GetMoradaActual(IN p_IDEntidade BIGINT)
BEGIN
    SELECT IDEntidade, IDPaisMoradaP AS IDPais, PaisMoradaP AS Pais, MoradaP AS Morada, LocalidadeP AS Localidade,
           IFNULL(CodigoPostalP, CPostalP) AS CodigoPostal, IFNULL(CPDescricaoP, CPostalP_Desc) AS CodigoPostalDesc,
           IDCodigoPostalP AS IDCodigoPostal, IDDistrito, Distrito, IDConcelho, Concelho, IDFreguesia, Freguesia, IDNucleo, Nucleo
    FROM V_EntidadesDados WHERE IDEntidade = p_IDEntidade;
END //

DROP PROCEDURE IF EXISTS GEC_EntidadeGetNIF //
CREATE PROCEDURE GEC_EntidadeGetNIF(IN p_IDEntidade BIGINT)
BEGIN
    SELECT NContribuinte FROM Entidades WHERE IDEntidade = p_IDEntidade;
END //

DROP PROCEDURE IF EXISTS GEC_GetNomePorNumCarta //
CREATE PROCEDURE GEC_GetNomePorNumCarta(IN p_NCarta VARCHAR(20))
BEGIN
    SELECT e.NomeEntidade FROM CartasCacador c JOIN Entidades e ON e.IDEntidade = c.IDEntidade
    WHERE c.NCarta = p_NCarta ORDER BY c.IDCartaCacador DESC LIMIT 1;
END //

-- Residente: morada de residência em Portugal (ValoresDefault PortugalID).
DROP PROCEDURE IF EXISTS GEC_VerificaEntidadeResidente //
CREATE PROCEDURE GEC_VerificaEntidadeResidente(IN p_IDEntidade BIGINT)
BEGIN
    SELECT CAST(IFNULL(e.IDPaisMoradaP = (SELECT ValorDefault FROM ValoresDefault WHERE NomeDefault = 'PortugalID'), 0) AS INT) AS Residente
    FROM Entidades e WHERE e.IDEntidade = p_IDEntidade;
END //

-- ---------------------------------------------------------------------------------------------
-- Carta de caçador e infracções da entidade (carta mais recente já emitida)
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS GEC_GetStatusCarta //
CREATE PROCEDURE GEC_GetStatusCarta(IN p_IDEntidade BIGINT)
BEGIN
    SELECT IFNULL((SELECT IDStatus FROM V_EntidadesDados WHERE IDEntidade = p_IDEntidade), 0) AS IDStatus;
END //

-- Caducada: estado Caducada ou fora do prazo de validade.
DROP PROCEDURE IF EXISTS GEC_CartaCaducada //
CREATE PROCEDURE GEC_CartaCaducada(IN p_IDEntidade BIGINT)
BEGIN
    SELECT IFNULL((SELECT IDStatus = 2 OR DataValidadeCarta < CURDATE() FROM V_EntidadesDados
                   WHERE IDEntidade = p_IDEntidade AND NCarta IS NOT NULL), 0) AS Caducada;
END //

DROP PROCEDURE IF EXISTS GEC_CartaCaducadaPrazo //
CREATE PROCEDURE GEC_CartaCaducadaPrazo(IN p_IDEntidade BIGINT)
BEGIN
    SELECT DataValidadeCarta < CURDATE() AS CaducadaPrazo FROM V_EntidadesDados
    WHERE IDEntidade = p_IDEntidade AND NCarta IS NOT NULL;
END //

-- Estado em vigor (CartaCacadorEstados.Activo) da carta mais recente da entidade.
DROP PROCEDURE IF EXISTS GEC_CartaAnuladaDNC //
CREATE PROCEDURE GEC_CartaAnuladaDNC(IN p_IDEntidade BIGINT)
BEGIN
    SELECT EXISTS (SELECT 1 FROM CartasCacador c JOIN CartaCacadorEstados s ON s.IDCartaCacador = c.IDCartaCacador
                   JOIN EstadosCarta ec ON ec.IDStatus = s.IDStatus
                   WHERE c.IDEntidade = p_IDEntidade AND s.Activo = 1 AND ec.Descricao LIKE 'Anulada%') AS AnuladaDNC;
END //

DROP PROCEDURE IF EXISTS GEC_CartaCaducadaPorDoenca //
CREATE PROCEDURE GEC_CartaCaducadaPorDoenca(IN p_IDEntidade BIGINT)
BEGIN
    SELECT EXISTS (SELECT 1 FROM CartasCacador c JOIN CartaCacadorEstados s ON s.IDCartaCacador = c.IDCartaCacador
                   JOIN EstadosCarta ec ON ec.IDStatus = s.IDStatus
                   WHERE c.IDEntidade = p_IDEntidade AND s.Activo = 1 AND ec.Descricao LIKE '%doença%') AS CaducadaPorDoenca;
END //

DROP PROCEDURE IF EXISTS GEC_CartaValida //
CREATE PROCEDURE GEC_CartaValida(IN p_IDEntidade BIGINT)
BEGIN
    SELECT IFNULL((SELECT IDStatus = 1 AND DataValidadeCarta >= CURDATE() FROM V_EntidadesDados
                   WHERE IDEntidade = p_IDEntidade AND NCarta IS NOT NULL), 0) AS Valida;
END //

DROP PROCEDURE IF EXISTS GEC_CartaCassada //
CREATE PROCEDURE GEC_CartaCassada(IN p_IDEntidade BIGINT)
BEGIN
    SELECT EXISTS (SELECT 1 FROM CartasCacador c
                   WHERE c.IDEntidade = p_IDEntidade
                     AND (c.IDStatus = 4 OR EXISTS (SELECT 1 FROM CartaCacadorEstados s
                                                    WHERE s.IDCartaCacador = c.IDCartaCacador AND s.Activo = 1 AND s.IDStatus = 4))) AS Cassada;
END //

-- Inibido de caçar: uma inibição (na carta ou num estado em vigor) que ainda não terminou.
DROP PROCEDURE IF EXISTS GEC_InibidoCacar //
CREATE PROCEDURE GEC_InibidoCacar(IN p_IDEntidade BIGINT)
BEGIN
    SELECT EXISTS (SELECT 1 FROM CartasCacador c
                   WHERE c.IDEntidade = p_IDEntidade
                     AND (c.DataInibicao >= CURDATE()
                          OR EXISTS (SELECT 1 FROM CartaCacadorEstados s
                                     WHERE s.IDCartaCacador = c.IDCartaCacador AND s.Activo = 1 AND s.DataInibicao >= CURDATE()))) AS Inibido;
END //

-- ---------------------------------------------------------------------------------------------
-- Divisões administrativas e códigos postais
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS GEC_SELECT_DivisaoAdministrativa //
CREATE PROCEDURE GEC_SELECT_DivisaoAdministrativa(IN p_Nivel INT, IN p_IDParent INT)
BEGIN
    SELECT Descricao, IDDivisaoAdministrativa, Nivel, IDParent, CodDivisaoAdmin
    FROM DivisaoAdministrativa
    WHERE (p_Nivel IS NULL OR Nivel = p_Nivel) AND (p_IDParent IS NULL OR IDParent = p_IDParent)
    ORDER BY Descricao;
END //

DROP PROCEDURE IF EXISTS EX_GEC_SELECT_DivisaoAdministrativa //
CREATE PROCEDURE EX_GEC_SELECT_DivisaoAdministrativa(IN p_Nivel INT, IN p_IDParent INT)
BEGIN
    CALL GEC_SELECT_DivisaoAdministrativa(p_Nivel, p_IDParent);
END //

-- Uma divisão de qualquer nível com as divisões acima dela.
DROP PROCEDURE IF EXISTS COM_SELECT_DadosDivAdministrativa //
CREATE PROCEDURE COM_SELECT_DadosDivAdministrativa(IN p_IDDA INT)
BEGIN
    SELECT a.IDDivisaoAdministrativa, a.Descricao, a.Nivel, a.CodDivisaoAdmin, a.IDParent,
           COALESCE(d3.IDDivisaoAdministrativa, d2.IDDivisaoAdministrativa, a.IDDivisaoAdministrativa) AS IDDistrito,
           COALESCE(d3.Descricao, d2.Descricao, a.Descricao) AS Distrito,
           CASE a.Nivel WHEN 3 THEN d2.IDDivisaoAdministrativa WHEN 2 THEN a.IDDivisaoAdministrativa END AS IDConcelho,
           CASE a.Nivel WHEN 3 THEN d2.Descricao WHEN 2 THEN a.Descricao END AS Concelho,
           CASE WHEN a.Nivel = 3 THEN a.IDDivisaoAdministrativa END AS IDFreguesia,
           CASE WHEN a.Nivel = 3 THEN a.Descricao END AS Freguesia
    FROM DivisaoAdministrativa a
    LEFT JOIN DivisaoAdministrativa d2 ON d2.IDDivisaoAdministrativa = a.IDParent
    LEFT JOIN DivisaoAdministrativa d3 ON d3.IDDivisaoAdministrativa = d2.IDParent
    WHERE a.IDDivisaoAdministrativa = p_IDDA;
END //

DROP PROCEDURE IF EXISTS GEC_SELECT_DevolveDivAdmin //
CREATE PROCEDURE GEC_SELECT_DevolveDivAdmin(IN p_IDFreguesia INT)
BEGIN
    CALL COM_SELECT_DadosDivAdministrativa(p_IDFreguesia);
END //

-- Núcleo do distrito (ou do distrito da divisão dada).
DROP PROCEDURE IF EXISTS GEC_SELECT_GetNucleoAdministrativo //
CREATE PROCEDURE GEC_SELECT_GetNucleoAdministrativo(IN p_IDDA INT)
BEGIN
    SELECT d.IDNucleo, n.Texto AS Nucleo, d.IDDivisaoAdministrativa AS IDDistrito, d.Descricao AS Distrito
    FROM DivisaoAdministrativa a
    LEFT JOIN DivisaoAdministrativa a2 ON a2.IDDivisaoAdministrativa = a.IDParent
    JOIN DivisaoAdministrativa d ON d.IDDivisaoAdministrativa =
        CASE a.Nivel WHEN 1 THEN a.IDDivisaoAdministrativa WHEN 2 THEN a.IDParent ELSE a2.IDParent END
    LEFT JOIN DropDowns n ON n.TipoDados = 58 AND n.ID = d.IDNucleo
    WHERE a.IDDivisaoAdministrativa = p_IDDA;
END //

-- Distrito, concelho e freguesia pelo código da divisão (de concelho ou freguesia) ou pelo nome do
-- concelho.
DROP PROCEDURE IF EXISTS GEC_SELECT_GetDistritoByConcelho //
CREATE PROCEDURE GEC_SELECT_GetDistritoByConcelho(IN p_NomeConcelho VARCHAR(100), IN p_CodDivisaoAdmin VARCHAR(6))
BEGIN
    SELECT IFNULL(c.IDParent, '') AS IDDistrito, IFNULL(c.IDDivisaoAdministrativa, '') AS IDConcelho,
           IFNULL(f.IDDivisaoAdministrativa, '') AS idfreguesia
    FROM DivisaoAdministrativa a
    LEFT JOIN DivisaoAdministrativa f ON f.IDDivisaoAdministrativa = a.IDDivisaoAdministrativa AND a.Nivel = 3
    JOIN DivisaoAdministrativa c ON c.IDDivisaoAdministrativa = IF(a.Nivel = 3, a.IDParent, a.IDDivisaoAdministrativa) AND c.Nivel = 2
    WHERE (IFNULL(p_CodDivisaoAdmin, '') <> '' AND a.CodDivisaoAdmin = p_CodDivisaoAdmin)
       OR (IFNULL(p_CodDivisaoAdmin, '') = '' AND a.Nivel = 2 AND a.Descricao = p_NomeConcelho)
    LIMIT 1;
END //

-- Código postal português (nnnn-nnn): id, designação postal (o lugar), código da freguesia.
DROP PROCEDURE IF EXISTS GEC_SELECT_CodigoPostal //
CREATE PROCEDURE GEC_SELECT_CodigoPostal(IN p_CodigoPostal VARCHAR(20))
BEGIN
    SELECT cp.IDCodigoPostal, cp.Descricao, f.CodDivisaoAdmin, CONCAT(cp.CPostal1, '-', cp.CPostal2) AS CodigoPostal, cp.IDDA
    FROM CodigosPostais cp
    JOIN DivisaoAdministrativa f ON f.IDDivisaoAdministrativa = cp.IDDA
    WHERE CONCAT(cp.CPostal1, '-', cp.CPostal2) = TRIM(p_CodigoPostal);
END //

-- ---------------------------------------------------------------------------------------------
-- Tipos de entidade
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS ENT_GetTiposEntidade //
CREATE PROCEDURE ENT_GetTiposEntidade()
BEGIN
    SELECT IDTiposEntidade, Descricao, Singular FROM TiposEntidade ORDER BY Descricao;
END //

DROP PROCEDURE IF EXISTS GEC_SELECT_DevolveTipoEntidade //
CREATE PROCEDURE GEC_SELECT_DevolveTipoEntidade(IN p_IDTiposEntidade INT)
BEGIN
    SELECT IDTiposEntidade, Descricao, Singular FROM TiposEntidade WHERE IDTiposEntidade = p_IDTiposEntidade;
END //

-- Estado 1 quando o tipo é de pessoas singulares.
DROP PROCEDURE IF EXISTS DevolveTipoEntidade //
CREATE PROCEDURE DevolveTipoEntidade(IN p_IDTiposEntidade INT, OUT p_RETURN_VALUE INT)
BEGIN
    SET p_RETURN_VALUE = IFNULL((SELECT Singular FROM TiposEntidade WHERE IDTiposEntidade = p_IDTiposEntidade), 0);
END //

DROP PROCEDURE IF EXISTS GEC_SELECT_EntidadeTiposRelacao //
CREATE PROCEDURE GEC_SELECT_EntidadeTiposRelacao(IN p_IDEntidade INT)
BEGIN
    SELECT r.IDEntidade, r.IDTiposEntidade AS IdTiposEntidade, t.Descricao, t.Singular
    FROM EntidadesTipoRelacao r JOIN TiposEntidade t ON t.IDTiposEntidade = r.IDTiposEntidade
    WHERE r.IDEntidade = p_IDEntidade ORDER BY t.Descricao;
END //

DROP PROCEDURE IF EXISTS USPSelectEntidadeRelTipos //
CREATE PROCEDURE USPSelectEntidadeRelTipos(IN p_IdEntidade INT)
BEGIN
    CALL GEC_SELECT_EntidadeTiposRelacao(p_IdEntidade);
END //

-- Junta (ou, com DeleteRel, tira) um tipo a uma entidade.
DROP PROCEDURE IF EXISTS GEC_INSERT_EntidadesTipoRelacao //
CREATE PROCEDURE GEC_INSERT_EntidadesTipoRelacao(IN p_IdEntidade INT, IN p_IdTiposEntidade INT, IN p_DeleteRel TINYINT(1), IN p_IDUser BIGINT)
BEGIN
    IF IFNULL(p_DeleteRel, 0) = 1 THEN
        DELETE FROM EntidadesTipoRelacao WHERE IDEntidade = p_IdEntidade AND IDTiposEntidade = p_IdTiposEntidade;
    ELSE
        IF NOT EXISTS (SELECT 1 FROM TiposEntidade WHERE IDTiposEntidade = p_IdTiposEntidade) THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O tipo de entidade não existe.';
        END IF;
        INSERT IGNORE INTO EntidadesTipoRelacao (IDEntidade, IDTiposEntidade, IDUser) VALUES (p_IdEntidade, p_IdTiposEntidade, p_IDUser);
    END IF;
END //

DROP PROCEDURE IF EXISTS USPEntidadesRelTipo //
CREATE PROCEDURE USPEntidadesRelTipo(IN p_IdEntidade INT, IN p_IdTiposEntidade INT, IN p_DeleteRel TINYINT(1), IN p_IdUser VARCHAR(50))
BEGIN
    CALL GEC_INSERT_EntidadesTipoRelacao(p_IdEntidade, p_IdTiposEntidade, p_DeleteRel, p_IdUser);
END //

-- Os tipos da entidade passam a ser os do XML (<TiposEntidade><IdTipoEntidade>, como em NovaEntidade).
DROP PROCEDURE IF EXISTS GEC_INSERT_EntidadesTipoRelacao_New //
CREATE PROCEDURE GEC_INSERT_EntidadesTipoRelacao_New(IN p_IdEntidade INT, IN p_xml TEXT, IN p_IDUser BIGINT)
BEGIN
    DECLARE v_n INT DEFAULT 1;
    DECLARE v_tipo TEXT;
    DELETE FROM EntidadesTipoRelacao WHERE IDEntidade = p_IdEntidade;
    tipos: LOOP
        SET v_tipo = IFNULL(ENT_XmlValor(p_xml, CONCAT('//TiposEntidade[', v_n, ']/IdTipoEntidade')), '');
        IF v_tipo = '' THEN LEAVE tipos; END IF;
        INSERT IGNORE INTO EntidadesTipoRelacao (IDEntidade, IDTiposEntidade, IDUser)
        SELECT p_IdEntidade, IDTiposEntidade, p_IDUser FROM TiposEntidade WHERE IDTiposEntidade = v_tipo;
        SET v_n = v_n + 1;
    END LOOP;
END //

DROP PROCEDURE IF EXISTS GEC_INSERT_EntidadesSexo_New //
CREATE PROCEDURE GEC_INSERT_EntidadesSexo_New(IN p_IdEntidade INT, IN p_Sexo VARCHAR(1), IN p_IDUser BIGINT)
BEGIN
    IF p_Sexo IS NOT NULL AND p_Sexo NOT IN ('M', 'F') THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Sexo inválido (M ou F).';
    END IF;
    UPDATE Entidades SET Sexo = p_Sexo, DataAlteracao = NOW(), IDUserAlteracao = p_IDUser WHERE IDEntidade = p_IdEntidade;
END //

DELIMITER ;
