-- Procedimentos de entidades, contas e alterações de dados.
USE inscricoes;
SET NAMES utf8mb4 COLLATE utf8mb4_unicode_ci;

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
CREATE FUNCTION ENT_XmlValor(p_Xml TEXT, p_Caminho VARCHAR(200)) RETURNS TEXT CHARSET utf8mb4 COLLATE utf8mb4_unicode_ci DETERMINISTIC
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

-- NIF português: nove dígitos, o último de controlo (módulo 11), como Validacoes.validaNumeroContribuinte.
DROP FUNCTION IF EXISTS ENT_NIFValido //
CREATE FUNCTION ENT_NIFValido(p_NIF VARCHAR(20)) RETURNS TINYINT(1) DETERMINISTIC
BEGIN
    DECLARE v_total, v_i, v_digito INT DEFAULT 0;
    IF p_NIF IS NULL OR p_NIF NOT REGEXP '^[1-9][0-9]{8}$' THEN
        RETURN 0;
    END IF;
    WHILE v_i < 8 DO
        SET v_total = v_total + SUBSTRING(p_NIF, v_i + 1, 1) * (9 - v_i), v_i = v_i + 1;
    END WHILE;
    SET v_digito = IF(v_total MOD 11 < 2, 0, 11 - v_total MOD 11);
    RETURN v_total > 0 AND v_digito = SUBSTRING(p_NIF, 9, 1);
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
    SELECT v.*, CASE WHEN EXISTS (SELECT 1 FROM INF_Processos p JOIN INF_EstadosProcesso s ON s.IDEstado = p.IDEstado
                                  WHERE p.IDEntidadeInfractora = v.IDEntidade AND s.Fechado = 0) THEN 'Com processos de infracção em curso'
                     WHEN EXISTS (SELECT 1 FROM INF_Processos p WHERE p.IDEntidadeInfractora = v.IDEntidade) THEN 'Com processos de infracção encerrados'
                END AS StatusInfraccoes
    FROM V_EntidadesDados v WHERE v.IDEntidade = p_IDEntidade;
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

-- Infractora: tem um processo de infracção em curso (não encerrado).
DROP PROCEDURE IF EXISTS GEC_EntidadeInfractora //
CREATE PROCEDURE GEC_EntidadeInfractora(IN p_IDEntidade BIGINT)
BEGIN
    SELECT EXISTS (SELECT 1 FROM INF_Processos p JOIN INF_EstadosProcesso s ON s.IDEstado = p.IDEstado
                   WHERE p.IDEntidadeInfractora = p_IDEntidade AND s.Fechado = 0) AS Infractora;
END //

-- É ou foi infractora: tem algum processo de infracção.
DROP PROCEDURE IF EXISTS GEC_EntidadeEOuFoiInfractora //
CREATE PROCEDURE GEC_EntidadeEOuFoiInfractora(IN p_IDEntidade BIGINT)
BEGIN
    SELECT EXISTS (SELECT 1 FROM INF_Processos WHERE IDEntidadeInfractora = p_IDEntidade) AS Infractora;
END //

-- Carta sem efeito por infracção: uma decisão em vigor que suspende ou inibe a caça.
DROP PROCEDURE IF EXISTS GEC_CartaCaducadaInfraccao //
CREATE PROCEDURE GEC_CartaCaducadaInfraccao(IN p_IDEntidade BIGINT)
BEGIN
    SELECT EXISTS (SELECT 1 FROM INF_Processos p
                   JOIN INF_ProcessosDecisoes pd ON pd.IDProcesso = p.IDProcesso AND pd.Activo = 1
                   JOIN INF_Decisoes d ON d.IDDecisao = pd.IDDecisao
                   WHERE p.IDEntidadeInfractora = p_IDEntidade AND (d.Suspensao = 1 OR d.Inibicao = 1 OR pd.Inibido = 1)
                     AND IFNULL(pd.DataInicioDecisao, pd.DataDecisao) <= CURDATE()
                     AND (pd.DataFimDecisao IS NULL OR pd.DataFimDecisao >= CURDATE())) AS CaducadaInfraccao;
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

-- ---------------------------------------------------------------------------------------------
-- Gravação da entidade
-- ---------------------------------------------------------------------------------------------

-- Cria (p_IdEntidade NULL ou 0) ou grava por inteiro uma entidade; usado pelos procedimentos de
-- gravação abaixo. Textos vazios, ids 0 e datas antes de 1900 (DateTime.MinValue) ficam NULL.
DROP PROCEDURE IF EXISTS ENT_GravaEntidade //
CREATE PROCEDURE ENT_GravaEntidade(
    IN p_IdEntidade BIGINT, IN p_NContribuinte VARCHAR(20), IN p_IDDI INT, IN p_NDocDI VARCHAR(30), IN p_Sexo VARCHAR(1),
    IN p_BICheckDigit VARCHAR(2), IN p_DtNascimento DATETIME, IN p_DtEmissaoDI DATETIME, IN p_LocalEmissaoDI VARCHAR(100),
    IN p_DtValidadeDI DATETIME, IN p_IDPaisNacionalidade INT, IN p_NomeEntidade VARCHAR(200), IN p_MoradaP VARCHAR(200),
    IN p_LocalidadeP VARCHAR(100), IN p_IDCodigoPostalP INT, IN p_IDPaisMoradaP INT, IN p_IDDA INT, IN p_IDServicoNucleo INT,
    IN p_MoradaA VARCHAR(200), IN p_LocalidadeA VARCHAR(100), IN p_IDCodigoPostalA INT, IN p_IDPaisMoradaA INT,
    IN p_Telefone1 VARCHAR(30), IN p_NomeContacto1 VARCHAR(100), IN p_Telefone2 VARCHAR(30), IN p_NomeContacto2 VARCHAR(100),
    IN p_Email VARCHAR(200), IN p_CP_EstrangeiroP VARCHAR(20), IN p_CP_EstrangeiroA VARCHAR(20), IN p_CPEstgPDesc VARCHAR(100),
    IN p_CPEstgADesc VARCHAR(100), IN p_Fax VARCHAR(30), IN p_Cargo VARCHAR(100), IN p_IdEmpresa INT, IN p_IdMotivoAlteracao INT,
    IN p_IDUser BIGINT, IN p_IDDA2 BIGINT, OUT p_IDEntidadeGravada BIGINT)
BEGIN
    SET p_IdEntidade = NULLIF(p_IdEntidade, 0), p_NContribuinte = NULLIF(TRIM(p_NContribuinte), ''),
        p_NDocDI = NULLIF(TRIM(p_NDocDI), ''), p_NomeEntidade = NULLIF(TRIM(p_NomeEntidade), ''),
        p_IDDI = NULLIF(p_IDDI, 0), p_IDPaisNacionalidade = NULLIF(p_IDPaisNacionalidade, 0),
        p_IDCodigoPostalP = NULLIF(p_IDCodigoPostalP, 0), p_IDPaisMoradaP = NULLIF(p_IDPaisMoradaP, 0),
        p_IDDA = NULLIF(p_IDDA, 0), p_IDServicoNucleo = NULLIF(p_IDServicoNucleo, 0),
        p_IDCodigoPostalA = NULLIF(p_IDCodigoPostalA, 0), p_IDPaisMoradaA = NULLIF(p_IDPaisMoradaA, 0), p_IDDA2 = NULLIF(p_IDDA2, 0);
    IF p_DtNascimento < '1900-01-01' THEN SET p_DtNascimento = NULL; END IF;
    IF p_DtEmissaoDI < '1900-01-01' THEN SET p_DtEmissaoDI = NULL; END IF;
    IF p_DtValidadeDI < '1900-01-01' THEN SET p_DtValidadeDI = NULL; END IF;

    IF p_NomeEntidade IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O nome da entidade é de preenchimento obrigatório.';
    END IF;
    IF p_IdEntidade IS NOT NULL AND NOT EXISTS (SELECT 1 FROM Entidades WHERE IDEntidade = p_IdEntidade AND Eliminado = 0) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A entidade não existe.';
    END IF;
    IF p_NContribuinte IS NOT NULL AND EXISTS (SELECT 1 FROM Entidades WHERE NContribuinte = p_NContribuinte AND Eliminado = 0
                                                 AND IDEntidade <> IFNULL(p_IdEntidade, 0)) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Esse número de contribuinte já se encontra associado a outra entidade.';
    END IF;
    IF p_NDocDI IS NOT NULL AND EXISTS (SELECT 1 FROM Entidades WHERE IDDI = p_IDDI AND NDocDI = p_NDocDI AND Eliminado = 0
                                          AND IDEntidade <> IFNULL(p_IdEntidade, 0)) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Esse documento de identificação já se encontra associado a outra entidade.';
    END IF;
    IF p_IDDI <> 1 THEN SET p_BICheckDigit = NULL; END IF;

    IF p_IdEntidade IS NULL THEN
        INSERT INTO Entidades (NomeEntidade, NContribuinte, IDDI, NDocDI, BICheckDigit, DtEmissaoDI, LocalEmissaoDI, DtValidadeDI,
            DtNascimento, Sexo, IDPaisNacionalidade, IDServicoNucleo, Cargo, MoradaP, LocalidadeP, IDCodigoPostalP, IDPaisMoradaP,
            IDDA, CPEstrangeiroP, CPEstgPDesc, MoradaA, LocalidadeA, IDCodigoPostalA, IDPaisMoradaA, IDDA2, CPEstrangeiroA,
            CPEstgADesc, Telefone1, NomeContacto1, Telefone2, NomeContacto2, Fax, Email, IdEmpresa, IDUserCriacao)
        VALUES (p_NomeEntidade, p_NContribuinte, p_IDDI, p_NDocDI, NULLIF(p_BICheckDigit, ''), p_DtEmissaoDI, NULLIF(p_LocalEmissaoDI, ''),
            p_DtValidadeDI, p_DtNascimento, NULLIF(p_Sexo, ''), p_IDPaisNacionalidade, p_IDServicoNucleo, NULLIF(p_Cargo, ''),
            NULLIF(p_MoradaP, ''), NULLIF(p_LocalidadeP, ''), p_IDCodigoPostalP, p_IDPaisMoradaP, p_IDDA, NULLIF(p_CP_EstrangeiroP, ''),
            NULLIF(p_CPEstgPDesc, ''), NULLIF(p_MoradaA, ''), NULLIF(p_LocalidadeA, ''), p_IDCodigoPostalA, p_IDPaisMoradaA, p_IDDA2,
            NULLIF(p_CP_EstrangeiroA, ''), NULLIF(p_CPEstgADesc, ''), NULLIF(p_Telefone1, ''), NULLIF(p_NomeContacto1, ''),
            NULLIF(p_Telefone2, ''), NULLIF(p_NomeContacto2, ''), NULLIF(p_Fax, ''), NULLIF(p_Email, ''), p_IdEmpresa, p_IDUser);
        SET p_IDEntidadeGravada = LAST_INSERT_ID();
        INSERT INTO EntidadesHistorico (IDEntidade, Operacao, IdMotivoAlteracao, IDUser) VALUES (p_IDEntidadeGravada, 'Criação', p_IdMotivoAlteracao, p_IDUser);
    ELSE
        UPDATE Entidades SET NomeEntidade = p_NomeEntidade, NContribuinte = p_NContribuinte, IDDI = p_IDDI, NDocDI = p_NDocDI,
            BICheckDigit = NULLIF(p_BICheckDigit, ''), DtEmissaoDI = p_DtEmissaoDI, LocalEmissaoDI = NULLIF(p_LocalEmissaoDI, ''),
            DtValidadeDI = p_DtValidadeDI, DtNascimento = p_DtNascimento, Sexo = NULLIF(p_Sexo, ''),
            IDPaisNacionalidade = p_IDPaisNacionalidade, IDServicoNucleo = p_IDServicoNucleo, Cargo = NULLIF(p_Cargo, ''),
            MoradaP = NULLIF(p_MoradaP, ''), LocalidadeP = NULLIF(p_LocalidadeP, ''), IDCodigoPostalP = p_IDCodigoPostalP,
            IDPaisMoradaP = p_IDPaisMoradaP, IDDA = p_IDDA, CPEstrangeiroP = NULLIF(p_CP_EstrangeiroP, ''),
            CPEstgPDesc = NULLIF(p_CPEstgPDesc, ''), MoradaA = NULLIF(p_MoradaA, ''), LocalidadeA = NULLIF(p_LocalidadeA, ''),
            IDCodigoPostalA = p_IDCodigoPostalA, IDPaisMoradaA = p_IDPaisMoradaA, IDDA2 = p_IDDA2,
            CPEstrangeiroA = NULLIF(p_CP_EstrangeiroA, ''), CPEstgADesc = NULLIF(p_CPEstgADesc, ''),
            Telefone1 = NULLIF(p_Telefone1, ''), NomeContacto1 = NULLIF(p_NomeContacto1, ''), Telefone2 = NULLIF(p_Telefone2, ''),
            NomeContacto2 = NULLIF(p_NomeContacto2, ''), Fax = NULLIF(p_Fax, ''), Email = NULLIF(p_Email, ''),
            IdEmpresa = IFNULL(p_IdEmpresa, IdEmpresa), DataAlteracao = NOW(), IDUserAlteracao = p_IDUser
        WHERE IDEntidade = p_IdEntidade;
        SET p_IDEntidadeGravada = p_IdEntidade;
        INSERT INTO EntidadesHistorico (IDEntidade, Operacao, IdMotivoAlteracao, IDUser) VALUES (p_IdEntidade, 'Alteração', p_IdMotivoAlteracao, p_IDUser);
    END IF;
END //

-- Grava a entidade inteira; devolve o seu id.
DROP PROCEDURE IF EXISTS GEC_SAVE_Entidades_New //
CREATE PROCEDURE GEC_SAVE_Entidades_New(
    IN p_IdEntidade BIGINT, IN p_NContribuinte VARCHAR(20), IN p_IDDI INT, IN p_NDocDI VARCHAR(30), IN p_Sexo VARCHAR(1),
    IN p_BICheckDigit VARCHAR(2), IN p_DtNascimento DATETIME, IN p_DtEmissaoDI DATETIME, IN p_LocalEmissaoDI VARCHAR(100),
    IN p_DtValidadeDI DATETIME, IN p_IDPaisNacionalidade INT, IN p_NomeEntidade VARCHAR(200), IN p_MoradaP VARCHAR(200),
    IN p_LocalidadeP VARCHAR(100), IN p_IDCodigoPostalP INT, IN p_IDPaisMoradaP INT, IN p_IDDA INT, IN p_IDServicoNucleo INT,
    IN p_MoradaA VARCHAR(200), IN p_LocalidadeA VARCHAR(100), IN p_IDCodigoPostalA INT, IN p_IDPaisMoradaA INT,
    IN p_Telefone1 VARCHAR(30), IN p_NomeContacto1 VARCHAR(100), IN p_Telefone2 VARCHAR(30), IN p_NomeContacto2 VARCHAR(100),
    IN p_Email VARCHAR(200), IN p_CP_EstrangeiroP VARCHAR(20), IN p_CP_EstrangeiroA VARCHAR(20), IN p_CPEstgPDesc VARCHAR(100),
    IN p_CPEstgADesc VARCHAR(100), IN p_Fax VARCHAR(30), IN p_Cargo VARCHAR(100), IN p_IdEmpresa INT, IN p_IdMotivoAlteracao INT,
    IN p_IDUser BIGINT, IN p_IDDA2 BIGINT)
BEGIN
    DECLARE v_id BIGINT;
    CALL ENT_GravaEntidade(p_IdEntidade, p_NContribuinte, p_IDDI, p_NDocDI, p_Sexo, p_BICheckDigit, p_DtNascimento, p_DtEmissaoDI,
        p_LocalEmissaoDI, p_DtValidadeDI, p_IDPaisNacionalidade, p_NomeEntidade, p_MoradaP, p_LocalidadeP, p_IDCodigoPostalP,
        p_IDPaisMoradaP, p_IDDA, p_IDServicoNucleo, p_MoradaA, p_LocalidadeA, p_IDCodigoPostalA, p_IDPaisMoradaA, p_Telefone1,
        p_NomeContacto1, p_Telefone2, p_NomeContacto2, p_Email, p_CP_EstrangeiroP, p_CP_EstrangeiroA, p_CPEstgPDesc, p_CPEstgADesc,
        p_Fax, p_Cargo, p_IdEmpresa, p_IdMotivoAlteracao, p_IDUser, p_IDDA2, v_id);
    SELECT v_id AS IDEntidade;
END //

-- Versão sem contactos nomeados, fax, cargo e freguesia de contacto (mantêm-se os gravados). Só com
-- @IdEntidade e @IDUser (EliminarEntidade) elimina a entidade.
DROP PROCEDURE IF EXISTS GEC_SAVE_Entidades //
CREATE PROCEDURE GEC_SAVE_Entidades(
    IN p_IdEntidade INT, IN p_NContribuinte VARCHAR(20), IN p_IDDI INT, IN p_NDocDI VARCHAR(30), IN p_Sexo VARCHAR(1),
    IN p_BICheckDigit VARCHAR(2), IN p_DtNascimento DATETIME, IN p_DtEmissaoDI DATETIME, IN p_LocalEmissaoDI VARCHAR(100),
    IN p_DtValidadeDI DATETIME, IN p_IDPaisNacionalidade INT, IN p_NomeEntidade VARCHAR(200), IN p_MoradaP VARCHAR(200),
    IN p_LocalidadeP VARCHAR(100), IN p_IDCodigoPostalP INT, IN p_IDPaisMoradaP INT, IN p_IDDA INT, IN p_IDServicoNucleo INT,
    IN p_MoradaA VARCHAR(200), IN p_LocalidadeA VARCHAR(100), IN p_IDCodigoPostalA INT, IN p_IDPaisMoradaA INT,
    IN p_Telefone1 VARCHAR(30), IN p_Telefone2 VARCHAR(30), IN p_Email VARCHAR(200), IN p_CP_EstrangeiroP VARCHAR(20),
    IN p_CP_EstrangeiroA VARCHAR(20), IN p_CPEstgPDesc VARCHAR(100), IN p_CPEstgADesc VARCHAR(100), IN p_IdEmpresa INT,
    IN p_IdMotivoAlteracao INT, IN p_IDUser BIGINT)
BEGIN
    DECLARE v_id BIGINT;
    DECLARE v_Nome1, v_Nome2 VARCHAR(100);
    DECLARE v_Fax VARCHAR(30);
    DECLARE v_Cargo VARCHAR(100);
    DECLARE v_IDDA2 BIGINT;
    IF p_IdEntidade > 0 AND p_NomeEntidade IS NULL AND p_NContribuinte IS NULL AND p_IDDI IS NULL AND p_NDocDI IS NULL THEN
        CALL DeleteEntidade(p_IdEntidade);
        INSERT INTO EntidadesHistorico (IDEntidade, Operacao, IDUser) VALUES (p_IdEntidade, 'Eliminação', p_IDUser);
    ELSE
        SELECT NomeContacto1, NomeContacto2, Fax, Cargo, IDDA2 INTO v_Nome1, v_Nome2, v_Fax, v_Cargo, v_IDDA2
        FROM Entidades WHERE IDEntidade = p_IdEntidade;
        CALL ENT_GravaEntidade(p_IdEntidade, p_NContribuinte, p_IDDI, p_NDocDI, p_Sexo, p_BICheckDigit, p_DtNascimento, p_DtEmissaoDI,
            p_LocalEmissaoDI, p_DtValidadeDI, p_IDPaisNacionalidade, p_NomeEntidade, p_MoradaP, p_LocalidadeP, p_IDCodigoPostalP,
            p_IDPaisMoradaP, p_IDDA, p_IDServicoNucleo, p_MoradaA, p_LocalidadeA, p_IDCodigoPostalA, p_IDPaisMoradaA, p_Telefone1,
            v_Nome1, p_Telefone2, v_Nome2, p_Email, p_CP_EstrangeiroP, p_CP_EstrangeiroA, p_CPEstgPDesc, p_CPEstgADesc,
            v_Fax, v_Cargo, p_IdEmpresa, p_IdMotivoAlteracao, p_IDUser, v_IDDA2, v_id);
        SELECT v_id AS IDEntidade;
    END IF;
END //

-- Cria (@IdEntidade 0) ou altera a entidade; o id gravado vem em @Return_Value.
DROP PROCEDURE IF EXISTS USPEntidades //
CREATE PROCEDURE USPEntidades(
    IN p_IdEntidade INT, IN p_NContribuinte VARCHAR(20), IN p_IDDI INT, IN p_NDocDI VARCHAR(30), IN p_BICD VARCHAR(2),
    IN p_DtNascimento DATETIME, IN p_DtEmissaoDI DATETIME, IN p_LocalEmissaoDI VARCHAR(100), IN p_DtValidadeDI DATETIME,
    IN p_IDPaisNacionalidade INT, IN p_NomeEntidade VARCHAR(200), IN p_MoradaP VARCHAR(200), IN p_LocalidadeP VARCHAR(100),
    IN p_IDCodigoPostalP INT, IN p_IDPaisMoradaP INT, IN p_IDDA INT, IN p_IDServicoNucleo INT, IN p_MoradaA VARCHAR(200),
    IN p_LocalidadeA VARCHAR(100), IN p_IDCodigoPostalA INT, IN p_IDPaisMoradaA INT, IN p_Telefone1 VARCHAR(30),
    IN p_Telefone2 VARCHAR(30), IN p_Email VARCHAR(200), IN p_CP_EstrangeiroP VARCHAR(20), IN p_CP_EstrangeiroA VARCHAR(20),
    IN p_CPEstgPDesc VARCHAR(100), IN p_CPEstgADesc VARCHAR(100), IN p_IdEmpresa INT, IN p_IdMotivoAlteracao INT,
    IN p_IdUser VARCHAR(50), OUT p_RETURN_VALUE INT)
BEGIN
    DECLARE v_id BIGINT;
    DECLARE v_Sexo VARCHAR(1);
    DECLARE v_Nome1, v_Nome2 VARCHAR(100);
    DECLARE v_Fax VARCHAR(30);
    DECLARE v_Cargo VARCHAR(100);
    DECLARE v_IDDA2 BIGINT;
    SELECT Sexo, NomeContacto1, NomeContacto2, Fax, Cargo, IDDA2 INTO v_Sexo, v_Nome1, v_Nome2, v_Fax, v_Cargo, v_IDDA2
    FROM Entidades WHERE IDEntidade = p_IdEntidade;
    CALL ENT_GravaEntidade(p_IdEntidade, p_NContribuinte, p_IDDI, p_NDocDI, v_Sexo, p_BICD, p_DtNascimento, p_DtEmissaoDI,
        p_LocalEmissaoDI, p_DtValidadeDI, p_IDPaisNacionalidade, p_NomeEntidade, p_MoradaP, p_LocalidadeP, p_IDCodigoPostalP,
        p_IDPaisMoradaP, p_IDDA, p_IDServicoNucleo, p_MoradaA, p_LocalidadeA, p_IDCodigoPostalA, p_IDPaisMoradaA, p_Telefone1,
        v_Nome1, p_Telefone2, v_Nome2, p_Email, p_CP_EstrangeiroP, p_CP_EstrangeiroA, p_CPEstgPDesc, p_CPEstgADesc,
        v_Fax, v_Cargo, p_IdEmpresa, p_IdMotivoAlteracao, p_IdUser, v_IDDA2, v_id);
    SET p_RETURN_VALUE = v_id;
    UPDATE Entidades SET DataAlteracao = NOW() WHERE IDEntidade = v_id;
END //

-- Entidade a partir do XML de NovaEntidade (ROOT: Nome, NIF, IdTipoDocumento, NDocDi, CkDigit, datas,
-- MoradaP/MoradaC, contactos, TiposEntidade; IdEntidade para alterar uma existente).
DROP PROCEDURE IF EXISTS ENT_GravaEntidadeXml //
CREATE PROCEDURE ENT_GravaEntidadeXml(IN p_XML TEXT, IN p_IdMotivoAlteracao INT, IN p_IDUser BIGINT, OUT p_IDEntidade BIGINT)
BEGIN
    DECLARE v_PaisP, v_PaisA, v_CPP, v_CPA INT;
    SET v_PaisP = NULLIF(ENT_XmlValor(p_XML, '/ROOT/MoradaP/IdPais'), '');
    SET v_PaisA = NULLIF(ENT_XmlValor(p_XML, '/ROOT/MoradaC/IdPais'), '');
    SET v_CPP = IFNULL(NULLIF(ENT_XmlValor(p_XML, '/ROOT/MoradaP/IdCodigoPostal'), ''),
        (SELECT IDCodigoPostal FROM CodigosPostais WHERE CONCAT(CPostal1, '-', CPostal2) = ENT_XmlValor(p_XML, '/ROOT/MoradaP/CodigoPostal')));
    SET v_CPA = IFNULL(NULLIF(ENT_XmlValor(p_XML, '/ROOT/MoradaC/IdCodigoPostal'), ''),
        (SELECT IDCodigoPostal FROM CodigosPostais WHERE CONCAT(CPostal1, '-', CPostal2) = ENT_XmlValor(p_XML, '/ROOT/MoradaC/CodigoPostal')));
    IF v_CPP IS NULL AND IFNULL(ENT_XmlValor(p_XML, '/ROOT/MoradaP/CodigoPostal'), '') <> '' THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Código Postal não encontrado!';
    END IF;
    CALL ENT_GravaEntidade(NULLIF(ENT_XmlValor(p_XML, '/ROOT/IdEntidade'), ''), ENT_XmlValor(p_XML, '/ROOT/NIF'),
        NULLIF(ENT_XmlValor(p_XML, '/ROOT/IdTipoDocumento'), ''), ENT_XmlValor(p_XML, '/ROOT/NDocDi'), ENT_XmlValor(p_XML, '/ROOT/Sexo'),
        ENT_XmlValor(p_XML, '/ROOT/CkDigit'), ENT_Data(ENT_XmlValor(p_XML, '/ROOT/DataNascimento')),
        ENT_Data(ENT_XmlValor(p_XML, '/ROOT/DataEmissao')), ENT_XmlValor(p_XML, '/ROOT/LocalEmissao'),
        ENT_Data(ENT_XmlValor(p_XML, '/ROOT/DataValidade')), NULLIF(ENT_XmlValor(p_XML, '/ROOT/IdPaisNacionalidade'), ''),
        ENT_XmlValor(p_XML, '/ROOT/Nome'), ENT_XmlValor(p_XML, '/ROOT/MoradaP/Endereco'), ENT_XmlValor(p_XML, '/ROOT/MoradaP/Localidade'),
        v_CPP, v_PaisP, NULLIF(ENT_XmlValor(p_XML, '/ROOT/MoradaP/IdFreguesia'), ''), NULL,
        ENT_XmlValor(p_XML, '/ROOT/MoradaC/Endereco'), ENT_XmlValor(p_XML, '/ROOT/MoradaC/Localidade'), v_CPA, v_PaisA,
        ENT_XmlValor(p_XML, '/ROOT/Telefone1'), ENT_XmlValor(p_XML, '/ROOT/Nome1'), ENT_XmlValor(p_XML, '/ROOT/Telefone2'),
        ENT_XmlValor(p_XML, '/ROOT/Nome2'), ENT_XmlValor(p_XML, '/ROOT/Email'),
        ENT_XmlValor(p_XML, '/ROOT/MoradaP/CodigoPostalEst'), ENT_XmlValor(p_XML, '/ROOT/MoradaC/CodigoPostalEst'),
        ENT_XmlValor(p_XML, '/ROOT/MoradaP/CodigoPostalDescEst'), ENT_XmlValor(p_XML, '/ROOT/MoradaC/CodigoPostalDescEst'),
        ENT_XmlValor(p_XML, '/ROOT/Fax'), NULL, 1, p_IdMotivoAlteracao, p_IDUser,
        NULLIF(ENT_XmlValor(p_XML, '/ROOT/MoradaC/IdFreguesia'), ''), p_IDEntidade);
    IF ExtractValue(p_XML, 'count(/ROOT/TiposEntidade)') > 0 THEN
        CALL GEC_INSERT_EntidadesTipoRelacao_New(p_IDEntidade, p_XML, p_IDUser);
    END IF;
END //

DROP PROCEDURE IF EXISTS spm_INSERT_Entidades //
CREATE PROCEDURE spm_INSERT_Entidades(IN p_XML TEXT, IN p_IdMotivoAlteracao BIGINT, IN p_IDUser BIGINT)
BEGIN
    DECLARE v_id BIGINT;
    CALL ENT_GravaEntidadeXml(p_XML, p_IdMotivoAlteracao, p_IDUser, v_id);
    SELECT v_id AS IDEntidade;
END //

-- Nova entidade do utilizador (ecrã NovaEntidade): cria-a e associa-a à conta.
DROP PROCEDURE IF EXISTS sph_INSERT_Entidade //
CREATE PROCEDURE sph_INSERT_Entidade(IN p_XML TEXT, IN p_IdAccount BIGINT)
BEGIN
    DECLARE v_id BIGINT;
    IF EXISTS (SELECT 1 FROM AccountEntidade WHERE IDAccount = p_IdAccount) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A conta já está associada a uma entidade.';
    END IF;
    CALL ENT_GravaEntidadeXml(p_XML,
        (SELECT ValorDefault FROM ValoresDefault WHERE NomeDefault = 'MotAlteracaoNovaEntidade'), p_IdAccount, v_id);
    INSERT INTO AccountEntidade (IDAccount, IDEntidade) VALUES (p_IdAccount, v_id);
END //

-- Elimina a entidade (fica marcada, por causa das referências) e tira-a da conta.
DROP PROCEDURE IF EXISTS DeleteEntidade //
CREATE PROCEDURE DeleteEntidade(IN p_IDEntidade BIGINT)
BEGIN
    UPDATE Entidades SET Eliminado = 1, DataAlteracao = NOW() WHERE IDEntidade = p_IDEntidade;
    DELETE FROM AccountEntidade WHERE IDEntidade = p_IDEntidade;
END //

-- ---------------------------------------------------------------------------------------------
-- Alterações parciais (só os valores enviados mudam)
-- ---------------------------------------------------------------------------------------------

DROP PROCEDURE IF EXISTS ENT_Update_Identificacao //
CREATE PROCEDURE ENT_Update_Identificacao(IN p_IDEntidade BIGINT, IN p_NContribuinte VARCHAR(20), IN p_Nome VARCHAR(200),
    IN p_DataNascimento DATETIME, IN p_IDNacionalidade INT, IN p_IDTipoDocumento INT, IN p_NDoc1 VARCHAR(30), IN p_NDoc2 VARCHAR(2),
    IN p_DataEmissao DATETIME, IN p_LocalEmissao VARCHAR(100), IN p_DataValidade DATETIME, IN p_IdMotivoAlteracao INT)
BEGIN
    IF EXISTS (SELECT 1 FROM Entidades WHERE NContribuinte = p_NContribuinte AND IDEntidade <> p_IDEntidade AND Eliminado = 0) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Esse número de contribuinte já se encontra associado a outra entidade.';
    END IF;
    UPDATE Entidades SET NContribuinte = IFNULL(p_NContribuinte, NContribuinte), NomeEntidade = IFNULL(NULLIF(p_Nome, ''), NomeEntidade),
        DtNascimento = IFNULL(p_DataNascimento, DtNascimento), IDPaisNacionalidade = IFNULL(NULLIF(p_IDNacionalidade, 0), IDPaisNacionalidade),
        IDDI = IFNULL(NULLIF(p_IDTipoDocumento, 0), IDDI), NDocDI = IFNULL(NULLIF(p_NDoc1, ''), NDocDI),
        BICheckDigit = IF(IFNULL(NULLIF(p_IDTipoDocumento, 0), IDDI) = 1, IFNULL(p_NDoc2, BICheckDigit), NULL),
        DtEmissaoDI = IFNULL(p_DataEmissao, DtEmissaoDI), LocalEmissaoDI = IFNULL(NULLIF(p_LocalEmissao, ''), LocalEmissaoDI),
        DtValidadeDI = IFNULL(p_DataValidade, DtValidadeDI), DataAlteracao = NOW()
    WHERE IDEntidade = p_IDEntidade;
    INSERT INTO EntidadesHistorico (IDEntidade, Operacao, IdMotivoAlteracao) VALUES (p_IDEntidade, 'Identificação', p_IdMotivoAlteracao);
END //

-- Id de um código postal português pelas suas duas partes; erro se não existe.
DROP PROCEDURE IF EXISTS ENT_CodigoPostal //
CREATE PROCEDURE ENT_CodigoPostal(IN p_CPostal1 VARCHAR(4), IN p_CPostal2 VARCHAR(3), INOUT p_IDCodigoPostal BIGINT)
BEGIN
    IF p_CPostal1 IS NOT NULL THEN
        SET p_IDCodigoPostal = (SELECT IDCodigoPostal FROM CodigosPostais WHERE CPostal1 = p_CPostal1 AND CPostal2 = IFNULL(p_CPostal2, ''));
        IF p_IDCodigoPostal IS NULL THEN
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Código Postal não encontrado!';
        END IF;
    END IF;
END //

DROP PROCEDURE IF EXISTS ENT_Update_MoradaResidencia //
CREATE PROCEDURE ENT_Update_MoradaResidencia(IN p_IDEntidade BIGINT, IN p_IDPaisMoradaP INT, IN p_MoradaP VARCHAR(200),
    IN p_LocalidadeP VARCHAR(100), IN p_CPostal1 VARCHAR(4), IN p_CPostal2 VARCHAR(3), IN p_CPostalPDesc VARCHAR(100),
    IN p_IDFreguesiaP INT, IN p_IDCodigoPostalP BIGINT, IN p_CPEstrangeiroP VARCHAR(20), IN p_CPEstrangeiroDescP VARCHAR(100))
BEGIN
    CALL ENT_CodigoPostal(p_CPostal1, p_CPostal2, p_IDCodigoPostalP);
    UPDATE Entidades SET IDPaisMoradaP = IFNULL(p_IDPaisMoradaP, IDPaisMoradaP), MoradaP = IFNULL(p_MoradaP, MoradaP),
        LocalidadeP = IFNULL(p_LocalidadeP, LocalidadeP),
        CPostalP = IF(p_CPostal1 IS NULL, CPostalP, CONCAT(p_CPostal1, '-', IFNULL(p_CPostal2, ''))),
        CPostalPDesc = IFNULL(p_CPostalPDesc, CPostalPDesc), IDDA = IFNULL(p_IDFreguesiaP, IDDA),
        IDCodigoPostalP = IFNULL(p_IDCodigoPostalP, IDCodigoPostalP),
        CPEstrangeiroP = IFNULL(p_CPEstrangeiroP, CPEstrangeiroP), CPEstgPDesc = IFNULL(p_CPEstrangeiroDescP, CPEstgPDesc),
        DataAlteracao = NOW()
    WHERE IDEntidade = p_IDEntidade;
    INSERT INTO EntidadesHistorico (IDEntidade, Operacao) VALUES (p_IDEntidade, 'Morada de residência');
END //

DROP PROCEDURE IF EXISTS ENT_Update_MoradaContacto //
CREATE PROCEDURE ENT_Update_MoradaContacto(IN p_IDEntidade BIGINT, IN p_IDPaisMoradaA INT, IN p_MoradaA VARCHAR(200),
    IN p_LocalidadeA VARCHAR(100), IN p_CPostal1 VARCHAR(4), IN p_CPostal2 VARCHAR(3), IN p_CPostalADesc VARCHAR(100),
    IN p_IDFreguesiaA INT, IN p_IDCodigoPostalA BIGINT, IN p_CPEstrangeiroA VARCHAR(20), IN p_CPEstrangeiroDescA VARCHAR(100),
    IN p_Telefone1 VARCHAR(30), IN p_NomeTelefone1 VARCHAR(100), IN p_Telefone2 VARCHAR(30), IN p_NomeTelefone2 VARCHAR(100),
    IN p_Fax VARCHAR(30), IN p_Email VARCHAR(200))
BEGIN
    CALL ENT_CodigoPostal(p_CPostal1, p_CPostal2, p_IDCodigoPostalA);
    UPDATE Entidades SET IDPaisMoradaA = IFNULL(p_IDPaisMoradaA, IDPaisMoradaA), MoradaA = IFNULL(p_MoradaA, MoradaA),
        LocalidadeA = IFNULL(p_LocalidadeA, LocalidadeA),
        CPostalA = IF(p_CPostal1 IS NULL, CPostalA, CONCAT(p_CPostal1, '-', IFNULL(p_CPostal2, ''))),
        CPostalADesc = IFNULL(p_CPostalADesc, CPostalADesc), IDDA2 = IFNULL(p_IDFreguesiaA, IDDA2),
        IDCodigoPostalA = IFNULL(p_IDCodigoPostalA, IDCodigoPostalA),
        CPEstrangeiroA = IFNULL(p_CPEstrangeiroA, CPEstrangeiroA), CPEstgADesc = IFNULL(p_CPEstrangeiroDescA, CPEstgADesc),
        Telefone1 = IFNULL(p_Telefone1, Telefone1), NomeContacto1 = IFNULL(p_NomeTelefone1, NomeContacto1),
        Telefone2 = IFNULL(p_Telefone2, Telefone2), NomeContacto2 = IFNULL(p_NomeTelefone2, NomeContacto2),
        Fax = IFNULL(p_Fax, Fax), Email = IFNULL(p_Email, Email), DataAlteracao = NOW()
    WHERE IDEntidade = p_IDEntidade;
    INSERT INTO EntidadesHistorico (IDEntidade, Operacao) VALUES (p_IDEntidade, 'Morada de contacto');
END //

-- Morada de residência portuguesa: código postal em duas partes e freguesia.
DROP PROCEDURE IF EXISTS GCC_UPDATE_EntidadeMorada //
CREATE PROCEDURE GCC_UPDATE_EntidadeMorada(IN p_IDEntidade BIGINT, IN p_Morada VARCHAR(200), IN p_Localidade VARCHAR(100),
    IN p_CodigoPostal VARCHAR(4), IN p_CodigoPostalAux VARCHAR(3), IN p_IDDA INT, IN p_Account BIGINT)
BEGIN
    DECLARE v_cp BIGINT;
    CALL ENT_CodigoPostal(p_CodigoPostal, p_CodigoPostalAux, v_cp);
    UPDATE Entidades SET MoradaP = p_Morada, LocalidadeP = p_Localidade, IDCodigoPostalP = v_cp,
        IDPaisMoradaP = (SELECT ValorDefault FROM ValoresDefault WHERE NomeDefault = 'PortugalID'),
        IDDA = IFNULL(NULLIF(p_IDDA, 0), (SELECT IDDA FROM CodigosPostais WHERE IDCodigoPostal = v_cp)),
        CPEstrangeiroP = NULL, CPEstgPDesc = NULL, DataAlteracao = NOW(), IDUserAlteracao = p_Account
    WHERE IDEntidade = p_IDEntidade;
    INSERT INTO EntidadesHistorico (IDEntidade, Operacao, IDUser) VALUES (p_IDEntidade, 'Morada de residência', p_Account);
END //

-- Muda o NIF; devolve 0 (sem mudar) se outra entidade já o tem.
DROP PROCEDURE IF EXISTS Entidade_Actualiza_NIF //
CREATE PROCEDURE Entidade_Actualiza_NIF(IN p_IDEntidade BIGINT, IN p_NIF VARCHAR(20), IN p_IDAccount BIGINT)
BEGIN
    DECLARE v_n INT DEFAULT 0;
    IF IFNULL(TRIM(p_NIF), '') <> '' AND NOT EXISTS (SELECT 1 FROM Entidades WHERE NContribuinte = TRIM(p_NIF)
                                                     AND IDEntidade <> p_IDEntidade AND Eliminado = 0) THEN
        UPDATE Entidades SET NContribuinte = TRIM(p_NIF), DataAlteracao = NOW(), IDUserAlteracao = p_IDAccount
        WHERE IDEntidade = p_IDEntidade AND Eliminado = 0;
        SET v_n = ROW_COUNT();
        IF v_n > 0 THEN
            INSERT INTO EntidadesHistorico (IDEntidade, Operacao, IDUser, Detalhe) VALUES (p_IDEntidade, 'NIF', p_IDAccount, TRIM(p_NIF));
        END IF;
    END IF;
    SELECT CAST(v_n > 0 AS INT) AS Actualizado;
END //

-- ---------------------------------------------------------------------------------------------
-- Pesquisas e verificações
-- ---------------------------------------------------------------------------------------------

-- Pesquisa pelos filtros dados (NULL ou vazio = sem filtro); o nome por parte do texto.
DROP PROCEDURE IF EXISTS ENT_Pesquisa //
CREATE PROCEDURE ENT_Pesquisa(IN p_Nome VARCHAR(200), IN p_IDDI INT, IN p_NDocDI VARCHAR(30), IN p_BICD VARCHAR(2),
    IN p_NIF VARCHAR(20), IN p_NCarta VARCHAR(20), IN p_DataNascimento DATE, IN p_IDDistrito INT, IN p_IDConcelho INT,
    IN p_IDDA INT, IN p_IDTipoEntidade INT, IN p_EstadoCarta TINYINT)
BEGIN
    SELECT v.IDEntidade, v.NomeEntidade, v.NContribuinte, v.IDDI, v.TipoDocumento, v.NDocDI, v.BICheckDigit, v.DtNascimento,
           v.NCarta, IF(p_EstadoCarta = 1, v.EstadoCarta, NULL) AS EstadoCarta, v.MoradaP, v.LocalidadeP, v.CodigoPostalP,
           v.IDDistrito, v.Distrito, v.IDConcelho, v.Concelho, v.IDFreguesia, v.Freguesia, v.Email
    FROM V_EntidadesPesquisa v
    WHERE (IFNULL(p_Nome, '') = '' OR v.NomeEntidade LIKE CONCAT('%', p_Nome, '%'))
      AND (IFNULL(p_IDDI, -1) = -1 OR v.IDDI = p_IDDI)
      AND (IFNULL(p_NDocDI, '') = '' OR v.NDocDI = p_NDocDI)
      AND (IFNULL(p_BICD, '') = '' OR v.BICheckDigit = p_BICD)
      AND (IFNULL(p_NIF, '') = '' OR v.NContribuinte = p_NIF)
      AND (IFNULL(p_NCarta, '') = '' OR EXISTS (SELECT 1 FROM CartasCacador c WHERE c.IDEntidade = v.IDEntidade AND c.NCarta = p_NCarta))
      AND (p_DataNascimento IS NULL OR v.DtNascimento = p_DataNascimento)
      AND (p_IDDistrito IS NULL OR v.IDDistrito = p_IDDistrito)
      AND (p_IDConcelho IS NULL OR v.IDConcelho = p_IDConcelho)
      AND (p_IDDA IS NULL OR v.IDFreguesia = p_IDDA)
      AND (p_IDTipoEntidade IS NULL OR EXISTS (SELECT 1 FROM EntidadesTipoRelacao r
                                               WHERE r.IDEntidade = v.IDEntidade AND r.IDTiposEntidade = p_IDTipoEntidade))
    ORDER BY v.NomeEntidade;
END //

DROP PROCEDURE IF EXISTS GEC_SELECT_PesquisaEntidades //
CREATE PROCEDURE GEC_SELECT_PesquisaEntidades(IN p_NContribuinte VARCHAR(20), IN p_IDDI INT, IN p_NDocDI VARCHAR(30),
    IN p_BICD VARCHAR(2), IN p_Entidade VARCHAR(200), IN p_IDDistrito INT, IN p_IDConcelho INT, IN p_IDDA INT,
    IN p_IDTipoEntidade INT, IN p_DataNascimento DATETIME)
BEGIN
    CALL ENT_Pesquisa(p_Entidade, p_IDDI, p_NDocDI, p_BICD, p_NContribuinte, NULL, p_DataNascimento, p_IDDistrito, p_IDConcelho,
                      p_IDDA, p_IDTipoEntidade, 1);
END //

DROP PROCEDURE IF EXISTS GCC_SELECT_PesquisaEntidades //
CREATE PROCEDURE GCC_SELECT_PesquisaEntidades(IN p_Nome VARCHAR(200), IN p_TipoDoc INT, IN p_NumDoc VARCHAR(30),
    IN p_NumContribuinte VARCHAR(20), IN p_NumCarta VARCHAR(20), IN p_DataNascimento DATETIME)
BEGIN
    CALL ENT_Pesquisa(p_Nome, p_TipoDoc, p_NumDoc, NULL, p_NumContribuinte, p_NumCarta, p_DataNascimento, NULL, NULL, NULL, NULL, 1);
END //

-- Como GCC_SELECT_PesquisaEntidades; o estado da carta só com @AcrescentaEstadoCarta = 1.
DROP PROCEDURE IF EXISTS EX_GCC_SELECT_PesquisaEntidades //
CREATE PROCEDURE EX_GCC_SELECT_PesquisaEntidades(IN p_Nome VARCHAR(200), IN p_TipoDoc INT, IN p_NumDoc VARCHAR(30),
    IN p_NumContribuinte VARCHAR(20), IN p_NumCarta VARCHAR(20), IN p_DataNascimento DATETIME, IN p_AcrescentaEstadoCarta INT,
    IN p_IDAccount INT)
BEGIN
    CALL ENT_Pesquisa(p_Nome, p_TipoDoc, p_NumDoc, NULL, p_NumContribuinte, p_NumCarta, p_DataNascimento, NULL, NULL, NULL, NULL,
                      IFNULL(p_AcrescentaEstadoCarta, 0));
END //

-- Pesquisa pelo XML de SearchEntidade (ROOT: Nome, IdTipoDoc, NumDoc, CkDigit, NumContribuinte,
-- NumCarta, DataNascimento).
DROP PROCEDURE IF EXISTS sph_SELECT_Entidades //
CREATE PROCEDURE sph_SELECT_Entidades(IN p_XML TEXT)
BEGIN
    CALL ENT_Pesquisa(ENT_XmlValor(p_XML, '/ROOT/Nome'), NULLIF(ENT_XmlValor(p_XML, '/ROOT/IdTipoDoc'), ''),
        ENT_XmlValor(p_XML, '/ROOT/NumDoc'), ENT_XmlValor(p_XML, '/ROOT/CkDigit'), ENT_XmlValor(p_XML, '/ROOT/NumContribuinte'),
        ENT_XmlValor(p_XML, '/ROOT/NumCarta'), ENT_Data(ENT_XmlValor(p_XML, '/ROOT/DataNascimento')), NULL, NULL, NULL, NULL, 1);
END //

-- Entidades com sessões de exame pelos filtros dados; resultados A (aprovado), R (reprovado) ou
-- F (faltou) na prova teórica (1) ou prática (2).
DROP PROCEDURE IF EXISTS GEC_SELECT_PesquisaEntidadesInscricaoMultipla //
CREATE PROCEDURE GEC_SELECT_PesquisaEntidadesInscricaoMultipla(IN p_IDDI INT, IN p_NDocDI VARCHAR(30), IN p_BICD VARCHAR(2),
    IN p_Entidade VARCHAR(200), IN p_IDDistrito INT, IN p_IDConcelho INT, IN p_IDDA INT, IN p_Ano INT, IN p_IDEpoca INT,
    IN p_IDChamada INT, IN p_IDTipoProva INT, IN p_IDTipoExame INT, IN p_ResultadoTeorico VARCHAR(1), IN p_ResultadoPratico VARCHAR(1))
BEGIN
    SELECT v.IDEntidade, v.NomeEntidade, v.NContribuinte, v.TipoDocumento, v.NDocDI, v.BICheckDigit, v.Distrito, v.Concelho,
           s.IDInscricao, s.IDInscricaoExames, s.IDPlanoExame, s.Ano, s.Epoca, s.Chamada, s.TipoExame, s.TipoProva, s.DataExame, s.Estado
    FROM V_EntidadesPesquisa v
    JOIN V_EntidadeInscricoesSessoes s ON s.IDEntidade = v.IDEntidade
    WHERE (p_IDDI IS NULL OR v.IDDI = p_IDDI) AND (p_NDocDI IS NULL OR v.NDocDI = p_NDocDI)
      AND (p_BICD IS NULL OR v.BICheckDigit = p_BICD) AND (p_Entidade IS NULL OR v.NomeEntidade LIKE CONCAT('%', p_Entidade, '%'))
      AND (p_IDDistrito IS NULL OR v.IDDistrito = p_IDDistrito) AND (p_IDConcelho IS NULL OR v.IDConcelho = p_IDConcelho)
      AND (p_IDDA IS NULL OR v.IDFreguesia = p_IDDA) AND (p_Ano IS NULL OR s.Ano = p_Ano)
      AND (p_IDEpoca IS NULL OR s.IDEpoca = p_IDEpoca) AND (p_IDChamada IS NULL OR s.IDChamada = p_IDChamada)
      AND (p_IDTipoProva IS NULL OR s.IDTipoProva = p_IDTipoProva) AND (p_IDTipoExame IS NULL OR s.IDTipoExame = p_IDTipoExame)
      AND (p_ResultadoTeorico IS NULL OR EXISTS (SELECT 1 FROM V_EntidadeInscricoesSessoes t WHERE t.IDInscricao = s.IDInscricao
             AND t.IDTipoProva = 1 AND t.IDStatus = CASE p_ResultadoTeorico WHEN 'A' THEN 2 WHEN 'R' THEN 3 WHEN 'F' THEN 4 END))
      AND (p_ResultadoPratico IS NULL OR EXISTS (SELECT 1 FROM V_EntidadeInscricoesSessoes t WHERE t.IDInscricao = s.IDInscricao
             AND t.IDTipoProva = 2 AND t.IDStatus = CASE p_ResultadoPratico WHEN 'A' THEN 2 WHEN 'R' THEN 3 WHEN 'F' THEN 4 END))
    ORDER BY v.NomeEntidade, s.IDInscricao, s.DataHoraExame;
END //

-- Entidades cujas inscrições foram recebidas pela entidade dada (entidade receptora).
DROP PROCEDURE IF EXISTS PesquisaEntidadesDeUmaEntidade //
CREATE PROCEDURE PesquisaEntidadesDeUmaEntidade(IN p_IDEntidade BIGINT)
BEGIN
    SELECT v.IDEntidade, v.NomeEntidade, v.NContribuinte, v.TipoDocumento, v.NDocDI, v.NCarta, v.Distrito,
           COUNT(*) AS NumInscricoes, MAX(i.DataRecepcao) AS UltimaRecepcao
    FROM V_EntidadeInscricoes i JOIN V_EntidadesPesquisa v ON v.IDEntidade = i.IDEntidade
    WHERE i.IDEntidadeRecepcao = p_IDEntidade
    GROUP BY v.IDEntidade, v.NomeEntidade, v.NContribuinte, v.TipoDocumento, v.NDocDI, v.NCarta, v.Distrito
    ORDER BY v.NomeEntidade;
END //

-- Quantas outras entidades têm o documento (0: o documento pode ser desta entidade).
DROP PROCEDURE IF EXISTS GEC_SELECT_ValidadeEntidade //
CREATE PROCEDURE GEC_SELECT_ValidadeEntidade(IN p_IDTipoDocumento INT, IN p_NumDocumento VARCHAR(30), IN p_BICheckDigit VARCHAR(2),
    IN p_IDEntidade BIGINT, OUT p_RETURN_VALUE INT)
BEGIN
    SET p_RETURN_VALUE = (SELECT COUNT(*) FROM Entidades
                          WHERE IDDI = p_IDTipoDocumento AND NDocDI = p_NumDocumento AND Eliminado = 0
                            AND (IFNULL(p_BICheckDigit, '') = '' OR BICheckDigit = p_BICheckDigit)
                            AND IDEntidade <> IFNULL(p_IDEntidade, 0));
    SELECT p_RETURN_VALUE AS NumEntidades;
END //

-- Id da entidade com o documento (0 se nenhuma).
DROP PROCEDURE IF EXISTS USPValidadeEntidade //
CREATE PROCEDURE USPValidadeEntidade(IN p_IDTipoDocumento INT, IN p_NumDocumento VARCHAR(30), OUT p_RETURN_VALUE INT)
BEGIN
    SET p_RETURN_VALUE = IFNULL((SELECT MIN(IDEntidade) FROM Entidades
                                 WHERE IDDI = p_IDTipoDocumento AND NDocDI = p_NumDocumento AND Eliminado = 0), 0);
END //

-- Outras entidades com o mesmo documento (e dígito de controlo, se dado).
DROP PROCEDURE IF EXISTS GEC_VerificaExisteEntidade //
CREATE PROCEDURE GEC_VerificaExisteEntidade(IN p_IDEntidade BIGINT, IN p_IDDI INT, IN p_NDocDI VARCHAR(30), IN p_BICD VARCHAR(2))
BEGIN
    SELECT IDEntidade, NomeEntidade, NContribuinte, IDDI, NDocDI, BICheckDigit FROM Entidades
    WHERE IDDI = p_IDDI AND NDocDI = p_NDocDI AND Eliminado = 0
      AND (IFNULL(p_BICD, '') = '' OR BICheckDigit = p_BICD)
      AND IDEntidade <> IFNULL(p_IDEntidade, 0);
END //

-- Número de inscrições (não canceladas) da entidade.
DROP PROCEDURE IF EXISTS USPDevolveEntidadeInscrita //
CREATE PROCEDURE USPDevolveEntidadeInscrita(IN p_IDEntidadeUtente BIGINT, OUT p_RETURN_VALUE INT)
BEGIN
    SET p_RETURN_VALUE = (SELECT COUNT(*) FROM Inscricoes WHERE IDEntidadeUtente = p_IDEntidadeUtente AND IDStatus <> 4);
END //

-- ---------------------------------------------------------------------------------------------
-- Conta e entidade
-- ---------------------------------------------------------------------------------------------

-- Associa a conta à entidade: o NIF dado tem de ser o da entidade e a entidade não pode ser de
-- outra conta; o e-mail passa a ser o de contacto da entidade.
DROP PROCEDURE IF EXISTS sph_UPDATE_AssociaAccountEntidade //
CREATE PROCEDURE sph_UPDATE_AssociaAccountEntidade(IN p_IdEntidade BIGINT, IN p_IdAccount BIGINT, IN p_NIF VARCHAR(20), IN p_Email VARCHAR(200))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Entidades WHERE IDEntidade = p_IdEntidade AND Eliminado = 0) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A entidade não existe.';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM Entidades WHERE IDEntidade = p_IdEntidade AND NContribuinte = TRIM(p_NIF)) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O número de contribuinte não corresponde ao da entidade.';
    END IF;
    IF EXISTS (SELECT 1 FROM AccountEntidade WHERE IDEntidade = p_IdEntidade AND IDAccount <> p_IdAccount) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A entidade já está associada a outra conta.';
    END IF;
    INSERT INTO AccountEntidade (IDAccount, IDEntidade) VALUES (p_IdAccount, p_IdEntidade)
    ON DUPLICATE KEY UPDATE IDEntidade = p_IdEntidade;
    UPDATE Entidades SET Email = IFNULL(NULLIF(p_Email, ''), Email), DataAlteracao = NOW(), IDUserAlteracao = p_IdAccount
    WHERE IDEntidade = p_IdEntidade;
END //

DROP PROCEDURE IF EXISTS EX_AssociaAccountEntidade //
CREATE PROCEDURE EX_AssociaAccountEntidade(IN p_IDEnt INT, IN p_IDUser INT, IN p_NIF INT, IN p_Email VARCHAR(200))
BEGIN
    CALL sph_UPDATE_AssociaAccountEntidade(p_IDEnt, p_IDUser, p_NIF, p_Email);
END //

-- ---------------------------------------------------------------------------------------------
-- Alteração de dados pedida num requerimento
-- ---------------------------------------------------------------------------------------------

-- Guarda (ou junta às que o requerimento já tinha) as alterações do XML de AlteracaoDadosEntidade:
-- só os elementos presentes e não vazios; Localidade ".$#" = apagar. Recusa um requerimento de outra
-- entidade, um NIF português errado ou de outra entidade e um código postal português que não existe.
-- Estado 1 quando guardou.
DROP PROCEDURE IF EXISTS sph_UPSERT_DadosEntidade //
CREATE PROCEDURE sph_UPSERT_DadosEntidade(IN p_XMLDadosEntidade TEXT, IN p_IdRequerimento BIGINT, IN p_IdAccount BIGINT,
    OUT p_RETURN_VALUE INT)
BEGIN
    DECLARE v_id BIGINT;
    DECLARE v_NIF, v_CP VARCHAR(20);
    DECLARE v_Pais, v_Freg INT;
    DECLARE v_Loc VARCHAR(100);
    SET v_id = NULLIF(ENT_XmlValor(p_XMLDadosEntidade, '/Entidade/IdEntidade'), '');
    IF IFNULL(p_IdRequerimento, 0) <= 0 THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Requerimento Inválido';
    END IF;
    IF NOT EXISTS (SELECT 1 FROM Entidades WHERE IDEntidade = v_id AND Eliminado = 0) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A entidade não existe.';
    END IF;
    IF EXISTS (SELECT 1 FROM Requerimentos WHERE IDRequerimento = p_IdRequerimento AND IDEntidade <> v_id) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Requerimento Inválido';
    END IF;
    SET v_Pais = NULLIF(ENT_XmlValor(p_XMLDadosEntidade, '/Entidade/IdPais'), '');
    SET v_NIF = NULLIF(TRIM(ENT_XmlValor(p_XMLDadosEntidade, '/Entidade/NIF')), '');
    IF v_NIF IS NOT NULL AND NOT ENT_NIFValido(v_NIF)
       AND IFNULL(v_Pais, (SELECT IDPaisMoradaP FROM Entidades WHERE IDEntidade = v_id))
           = (SELECT ValorDefault FROM ValoresDefault WHERE NomeDefault = 'PortugalID') THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Número contribuinte errado';
    END IF;
    IF EXISTS (SELECT 1 FROM Entidades WHERE NContribuinte = v_NIF AND IDEntidade <> v_id AND Eliminado = 0) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Esse número de contribuinte já se encontra associado';
    END IF;
    SET v_CP = NULLIF(TRIM(ENT_XmlValor(p_XMLDadosEntidade, '/Entidade/CodigoPostal')), '');
    IF v_CP IS NOT NULL AND IFNULL(v_Pais, (SELECT IDPaisMoradaP FROM Entidades WHERE IDEntidade = v_id))
                            = (SELECT ValorDefault FROM ValoresDefault WHERE NomeDefault = 'PortugalID')
       AND NOT EXISTS (SELECT 1 FROM CodigosPostais WHERE CONCAT(CPostal1, '-', CPostal2) = v_CP) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Código Postal não encontrado!';
    END IF;
    SET v_Freg = NULLIF(NULLIF(ENT_XmlValor(p_XMLDadosEntidade, '/Entidade/IdFreguesia'), ''), '-1');
    SET v_Loc = NULLIF(ENT_XmlValor(p_XMLDadosEntidade, '/Entidade/Localidade'), '');
    IF v_Loc = '.$#' THEN SET v_Loc = ''; END IF;

    INSERT INTO EntidadesAlteracaoDados (IdRequerimento, IdEntidade, NomeEntidade, NIF, Morada, IdPais, Localidade, CodigoPostal,
        Lugar, IdDistrito, IdConcelho, IdFreguesia, DataNascimento, DataEmissaoCarta, DataValidade, XMLDadosEntidade, IdAccount)
    VALUES (p_IdRequerimento, v_id, NULLIF(TRIM(ENT_XmlValor(p_XMLDadosEntidade, '/Entidade/NomeEntidade')), ''), v_NIF,
        NULLIF(ENT_XmlValor(p_XMLDadosEntidade, '/Entidade/Morada'), ''), v_Pais, v_Loc, v_CP,
        NULLIF(ENT_XmlValor(p_XMLDadosEntidade, '/Entidade/Lugar'), ''),
        NULLIF(NULLIF(ENT_XmlValor(p_XMLDadosEntidade, '/Entidade/IdDistrito'), ''), '-1'),
        NULLIF(NULLIF(ENT_XmlValor(p_XMLDadosEntidade, '/Entidade/IdConcelho'), ''), '-1'), v_Freg,
        ENT_Data(ENT_XmlValor(p_XMLDadosEntidade, '/Entidade/DataNascimento')),
        ENT_Data(ENT_XmlValor(p_XMLDadosEntidade, '/Entidade/DataEmissaoCarta')),
        ENT_Data(ENT_XmlValor(p_XMLDadosEntidade, '/Entidade/DataValidade')), p_XMLDadosEntidade, p_IdAccount)
    ON DUPLICATE KEY UPDATE NomeEntidade = IFNULL(VALUES(NomeEntidade), NomeEntidade), NIF = IFNULL(VALUES(NIF), NIF),
        Morada = IFNULL(VALUES(Morada), Morada), IdPais = IFNULL(VALUES(IdPais), IdPais),
        Localidade = IFNULL(VALUES(Localidade), Localidade), CodigoPostal = IFNULL(VALUES(CodigoPostal), CodigoPostal),
        Lugar = IFNULL(VALUES(Lugar), Lugar), IdDistrito = IFNULL(VALUES(IdDistrito), IdDistrito),
        IdConcelho = IFNULL(VALUES(IdConcelho), IdConcelho), IdFreguesia = IFNULL(VALUES(IdFreguesia), IdFreguesia),
        DataNascimento = IFNULL(VALUES(DataNascimento), DataNascimento),
        DataEmissaoCarta = IFNULL(VALUES(DataEmissaoCarta), DataEmissaoCarta),
        DataValidade = IFNULL(VALUES(DataValidade), DataValidade), XMLDadosEntidade = VALUES(XMLDadosEntidade),
        IdAccount = VALUES(IdAccount), DataPedido = NOW();
    SET p_RETURN_VALUE = 1;
END //

-- Dados da entidade que o ecrã de alteração mostra; com @IdRequerimento, já com as alterações
-- pedidas nesse requerimento.
DROP PROCEDURE IF EXISTS sph_SELECT_AlteracaoDadosEntidade //
CREATE PROCEDURE sph_SELECT_AlteracaoDadosEntidade(IN p_IdEntidade BIGINT, IN p_IdRequerimento BIGINT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Entidades WHERE IDEntidade = p_IdEntidade AND Eliminado = 0) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A entidade não existe.';
    END IF;
    SELECT v.IDEntidade AS IdEntidade, v.NCarta AS Ncarta, IFNULL(a.NomeEntidade, v.NomeEntidade) AS NomeEntidade,
           IFNULL(a.Morada, v.MoradaP) AS Morada, IFNULL(a.IdPais, v.IDPaisMoradaP) AS IdPais, IFNULL(pa.Pais, v.PaisMoradaP) AS Pais,
           IFNULL(a.Localidade, v.LocalidadeP) AS Localidade,
           IFNULL(a.CodigoPostal, IFNULL(v.CodigoPostalP, v.CPostalP)) AS CodigoPostal,
           CASE WHEN a.CodigoPostal IS NOT NULL THEN IFNULL(a.Lugar, cp.Descricao) ELSE IFNULL(v.CPDescricaoP, v.CPostalP_Desc) END AS Lugar,
           IF(a.IdFreguesia IS NULL, v.IDDistrito, d.IDDivisaoAdministrativa) AS IdDistrito,
           IF(a.IdFreguesia IS NULL, v.Distrito, d.Descricao) AS Distrito,
           IF(a.IdFreguesia IS NULL, v.IDConcelho, c.IDDivisaoAdministrativa) AS IdConcelho,
           IF(a.IdFreguesia IS NULL, v.Concelho, c.Descricao) AS Concelho,
           IF(a.IdFreguesia IS NULL, v.IDFreguesia, f.IDDivisaoAdministrativa) AS IdFreguesia,
           IF(a.IdFreguesia IS NULL, v.Freguesia, f.Descricao) AS Freguesia,
           IFNULL(a.DataNascimento, v.DtNascimento) AS DataNascimento,
           DATE_FORMAT(IFNULL(a.DataEmissaoCarta, v.DataEmissaoCarta), '%d-%m-%Y') AS DataEmissaoCarta,
           DATE_FORMAT(IFNULL(a.DataValidade, v.DataValidadeCarta), '%d-%m-%Y') AS DataValidade,
           IFNULL(a.NIF, v.NContribuinte) AS NIF
    FROM V_EntidadesDados v
    LEFT JOIN EntidadesAlteracaoDados a ON a.IdEntidade = v.IDEntidade AND a.IdRequerimento = p_IdRequerimento
    LEFT JOIN Paises pa ON pa.IDPais = a.IdPais
    LEFT JOIN CodigosPostais cp ON CONCAT(cp.CPostal1, '-', cp.CPostal2) = a.CodigoPostal
    LEFT JOIN DivisaoAdministrativa f ON f.IDDivisaoAdministrativa = a.IdFreguesia
    LEFT JOIN DivisaoAdministrativa c ON c.IDDivisaoAdministrativa = f.IDParent
    LEFT JOIN DivisaoAdministrativa d ON d.IDDivisaoAdministrativa = c.IDParent
    WHERE v.IDEntidade = p_IdEntidade;
END //

-- ---------------------------------------------------------------------------------------------
-- Utilizadores e permissões extra das contas
-- ---------------------------------------------------------------------------------------------

-- Utilizadores (não grupos); só o dado quando @IDAccount vem.
DROP PROCEDURE IF EXISTS AdminGetUsers //
CREATE PROCEDURE AdminGetUsers(IN p_IDAccount BIGINT)
BEGIN
    SELECT a.IDAccount, a.Account, a.Description, a.Email, a.Desactivado, a.IDEmpresaDefault, a.IDFilialDefault,
           a.DataPassword, ae.IDEntidade
    FROM AdminAccount a LEFT JOIN AccountEntidade ae ON ae.IDAccount = a.IDAccount
    WHERE a.IsGroup = 0 AND (p_IDAccount IS NULL OR a.IDAccount = p_IDAccount)
    ORDER BY a.Description;
END //

-- Pode fazer inscrições fora das datas (a conta ou um dos seus grupos).
DROP PROCEDURE IF EXISTS GetPermissaoForaData //
CREATE PROCEDURE GetPermissaoForaData(IN p_IDAccount BIGINT)
BEGIN
    SELECT EXISTS (SELECT 1 FROM AdminAccountExtras x
                   WHERE x.PermissaoForaData = 1
                     AND (x.IDAccount = p_IDAccount
                          OR x.IDAccount IN (SELECT IDGroup FROM AdminAccountGroup WHERE IDAccount = p_IDAccount))) AS PermissaoForaData;
END //

-- Uma coluna por permissão extra (sem linha quando a conta não tem nenhuma gravada).
DROP PROCEDURE IF EXISTS GetPermissoesExtra //
CREATE PROCEDURE GetPermissoesExtra(IN p_IDAccount BIGINT)
BEGIN
    SELECT PermissaoForaData FROM AdminAccountExtras WHERE IDAccount = p_IDAccount;
END //

-- Grava as permissões extra da conta (um parâmetro por coluna; as que não vêm ficam como estão).
DROP PROCEDURE IF EXISTS UpDatePermissoesExtra //
CREATE PROCEDURE UpDatePermissoesExtra(IN p_IDAccount BIGINT, IN p_PermissaoForaData TINYINT(1))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM AdminAccount WHERE IDAccount = p_IDAccount) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A conta não existe.';
    END IF;
    INSERT INTO AdminAccountExtras (IDAccount, PermissaoForaData) VALUES (p_IDAccount, IFNULL(p_PermissaoForaData, 0))
    ON DUPLICATE KEY UPDATE PermissaoForaData = IFNULL(p_PermissaoForaData, PermissaoForaData);
END //

DELIMITER ;
