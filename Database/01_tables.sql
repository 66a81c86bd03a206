-- Tabelas do Portal Inscrições (MariaDB) e os registos de que uma instalação nova precisa.
-- Pode ser carregado mais de uma vez: não apaga nem duplica dados.
CREATE DATABASE IF NOT EXISTS inscricoes CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
USE inscricoes;
SET NAMES utf8mb4 COLLATE utf8mb4_unicode_ci;

-- ---------------------------------------------------------------------------------------------
-- Segurança LorsaNia (SQL de LorsaNia.Log, LorsaNia.Administration.Library e LorsaNia.User)
-- ---------------------------------------------------------------------------------------------

CREATE TABLE IF NOT EXISTS AdminEmpresa (
    IDEmpresa INT NOT NULL AUTO_INCREMENT,
    Empresa VARCHAR(100) NOT NULL,
    Morada VARCHAR(200) NULL,
    Contacto VARCHAR(100) NULL,
    PRIMARY KEY (IDEmpresa)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS AdminFilial (
    IDEmpresa INT NOT NULL,
    IDFilial INT NOT NULL,
    Filial VARCHAR(100) NOT NULL,
    Morada VARCHAR(200) NULL,
    Contacto VARCHAR(100) NULL,
    PRIMARY KEY (IDEmpresa, IDFilial),
    CONSTRAINT FK_AdminFilial_Empresa FOREIGN KEY (IDEmpresa) REFERENCES AdminEmpresa (IDEmpresa)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS AdminApplication (
    IDApplication INT NOT NULL,
    Application VARCHAR(100) NOT NULL,
    IDParent INT NULL,
    IDMainParent INT NULL,
    PRIMARY KEY (IDApplication)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS AdminApplicationEmpresa (
    IDApplication INT NOT NULL,
    IDEmpresa INT NOT NULL,
    PRIMARY KEY (IDApplication, IDEmpresa),
    CONSTRAINT FK_AdminApplicationEmpresa_Application FOREIGN KEY (IDApplication) REFERENCES AdminApplication (IDApplication) ON DELETE CASCADE,
    CONSTRAINT FK_AdminApplicationEmpresa_Empresa FOREIGN KEY (IDEmpresa) REFERENCES AdminEmpresa (IDEmpresa) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Utilizadores e grupos (IsGroup = 1). Password guarda a cifra que o código envia, comparada
-- com distinção de maiúsculas.
CREATE TABLE IF NOT EXISTS AdminAccount (
    IDAccount INT NOT NULL AUTO_INCREMENT,
    Account VARCHAR(200) NOT NULL,
    Description VARCHAR(200) NULL,
    Password VARCHAR(100) COLLATE utf8mb4_bin NOT NULL DEFAULT '',
    IsGroup TINYINT(1) NOT NULL DEFAULT 0,
    Email VARCHAR(200) NULL,
    Desactivado TINYINT(1) NOT NULL DEFAULT 0,
    IDParent INT NULL,
    IDEmpresaDefault INT NULL,
    IDFilialDefault INT NULL,
    IDEmpregado INT NULL,
    DataPassword DATETIME NULL,
    PRIMARY KEY (IDAccount),
    UNIQUE KEY UK_AdminAccount_Account (Account),
    KEY IX_AdminAccount_Email (Email)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS AdminAccountGroup (
    IDAccount INT NOT NULL,
    IDGroup INT NOT NULL,
    PRIMARY KEY (IDAccount, IDGroup),
    CONSTRAINT FK_AdminAccountGroup_Account FOREIGN KEY (IDAccount) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE,
    CONSTRAINT FK_AdminAccountGroup_Group FOREIGN KEY (IDGroup) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS AdminAccountEmpresaFilial (
    IDAccount INT NOT NULL,
    IDEmpresa INT NOT NULL,
    IDFilial INT NOT NULL,
    PRIMARY KEY (IDAccount, IDEmpresa, IDFilial),
    CONSTRAINT FK_AdminAccountEmpresaFilial_Account FOREIGN KEY (IDAccount) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE,
    CONSTRAINT FK_AdminAccountEmpresaFilial_Filial FOREIGN KEY (IDEmpresa, IDFilial) REFERENCES AdminFilial (IDEmpresa, IDFilial) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS AdminPermissionGranted (
    IDEmpresa INT NOT NULL,
    IDApplication INT NOT NULL,
    IDAccount INT NOT NULL,
    PRIMARY KEY (IDEmpresa, IDApplication, IDAccount),
    CONSTRAINT FK_AdminPermissionGranted_Empresa FOREIGN KEY (IDEmpresa) REFERENCES AdminEmpresa (IDEmpresa) ON DELETE CASCADE,
    CONSTRAINT FK_AdminPermissionGranted_Application FOREIGN KEY (IDApplication) REFERENCES AdminApplication (IDApplication) ON DELETE CASCADE,
    CONSTRAINT FK_AdminPermissionGranted_Account FOREIGN KEY (IDAccount) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Códigos de navegação (menus e ecrãs) concedidos a uma conta ou grupo (ATD_GetUserNavigation).
CREATE TABLE IF NOT EXISTS AdminNavigationGranted (
    IDAccount INT NOT NULL,
    P INT NOT NULL,
    PRIMARY KEY (IDAccount, P),
    CONSTRAINT FK_AdminNavigationGranted_Account FOREIGN KEY (IDAccount) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS AdminLogType (
    IDLogType INT NOT NULL AUTO_INCREMENT,
    CodLogType VARCHAR(20) NOT NULL,
    PRIMARY KEY (IDLogType),
    UNIQUE KEY UK_AdminLogType_Cod (CodLogType)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS AdminLog (
    IDLog BIGINT NOT NULL AUTO_INCREMENT,
    IDLogType INT NOT NULL,
    DataInicio DATETIME NOT NULL,
    DataFim DATETIME NULL,
    IDApplication INT NULL,
    IDEmpresa INT NULL,
    IDFilial INT NULL,
    IDAccount INT NULL,
    LoginWindows VARCHAR(100) NULL,
    MachineName VARCHAR(255) NULL,
    OSVersion VARCHAR(100) NULL,
    Browser VARCHAR(100) NULL,
    IP VARCHAR(50) NULL,
    Observacoes LONGTEXT NULL,
    StackTrace LONGTEXT NULL,
    Message TEXT NULL,
    Source VARCHAR(255) NULL,
    PRIMARY KEY (IDLog),
    CONSTRAINT FK_AdminLog_LogType FOREIGN KEY (IDLogType) REFERENCES AdminLogType (IDLogType)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS AdminParameter (
    IDParameter INT NOT NULL AUTO_INCREMENT,
    CodParameter VARCHAR(50) NOT NULL,
    ParameterValue VARCHAR(255) NULL,
    IDApplication INT NULL,
    PRIMARY KEY (IDParameter),
    KEY IX_AdminParameter_Cod (CodParameter)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- ---------------------------------------------------------------------------------------------
-- Contas do portal: registo provisório, pedidos de nova password e entidade de cada conta
-- ---------------------------------------------------------------------------------------------

-- Conta criada pelo registo (Desactivado = 1) à espera da ligação enviada por mail.
CREATE TABLE IF NOT EXISTS RegistoProvisorio (
    IDAccount INT NOT NULL,
    Token VARCHAR(64) NOT NULL,
    IDGrupo INT NOT NULL,
    DataRegisto DATETIME NOT NULL,
    PRIMARY KEY (IDAccount),
    UNIQUE KEY UK_RegistoProvisorio_Token (Token),
    CONSTRAINT FK_RegistoProvisorio_Account FOREIGN KEY (IDAccount) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE,
    CONSTRAINT FK_RegistoProvisorio_Grupo FOREIGN KEY (IDGrupo) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Pedido de nova password pendente (um por conta; o mais recente substitui os anteriores).
CREATE TABLE IF NOT EXISTS PedidoResetPassword (
    IDAccount INT NOT NULL,
    Token VARCHAR(64) NOT NULL,
    DataPedido DATETIME NOT NULL,
    DataUso DATETIME NULL,
    PRIMARY KEY (IDAccount),
    UNIQUE KEY UK_PedidoResetPassword_Token (Token),
    CONSTRAINT FK_PedidoResetPassword_Account FOREIGN KEY (IDAccount) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Entidade (candidato) de cada conta.
CREATE TABLE IF NOT EXISTS AccountEntidade (
    IDAccount INT NOT NULL,
    IDEntidade INT NOT NULL,
    PRIMARY KEY (IDAccount),
    CONSTRAINT FK_AccountEntidade_Account FOREIGN KEY (IDAccount) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- ---------------------------------------------------------------------------------------------
-- Textos de ajuda, valores por omissão e listas das combos
-- ---------------------------------------------------------------------------------------------

-- Texto de ajuda de cada ecrã, pelo título do ecrã (HelperName).
CREATE TABLE IF NOT EXISTS Helper (
    HelperName VARCHAR(100) NOT NULL,
    HelperContext VARCHAR(100) NOT NULL DEFAULT '',
    HelperHTML TEXT NOT NULL,
    PRIMARY KEY (HelperName, HelperContext)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Valores por omissão, pelo nome do membro de PriraTec.DAO.ValoresDefault.
CREATE TABLE IF NOT EXISTS ValoresDefault (
    NomeDefault VARCHAR(50) NOT NULL,
    ValorDefault VARCHAR(255) NULL,
    PRIMARY KEY (NomeDefault)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Listas das combos: TipoDados é o valor de CustomComponents.TD; IDPai é o valor da combo de que
-- a lista depende (distrito de um concelho, concelho de uma freguesia).
CREATE TABLE IF NOT EXISTS DropDowns (
    TipoDados SMALLINT NOT NULL,
    ID INT NOT NULL,
    Texto VARCHAR(200) NOT NULL,
    IDPai INT NULL,
    PRIMARY KEY (TipoDados, ID),
    KEY IX_DropDowns_Pai (TipoDados, IDPai)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- ---------------------------------------------------------------------------------------------
-- Registos iniciais
-- ---------------------------------------------------------------------------------------------

-- IDApplication = appSetting IDApplication do web.config.
INSERT IGNORE INTO AdminApplication (IDApplication, Application, IDParent, IDMainParent) VALUES
    (1, 'Portal Inscrições', NULL, 1);

-- Empresa e filial que LoginUser procura por EX_GetIDEmpresa('Portal Inscrições').
INSERT IGNORE INTO AdminEmpresa (IDEmpresa, Empresa, Morada, Contacto) VALUES
    (1, 'Portal Inscrições', NULL, NULL);
INSERT IGNORE INTO AdminFilial (IDEmpresa, IDFilial, Filial, Morada, Contacto) VALUES
    (1, 1, 'Portal Inscrições', NULL, NULL);
INSERT IGNORE INTO AdminApplicationEmpresa (IDApplication, IDEmpresa) VALUES (1, 1);

INSERT IGNORE INTO AdminLogType (CodLogType) VALUES ('LOG'), ('ERRO'), ('INF');

INSERT INTO AdminParameter (CodParameter, ParameterValue, IDApplication)
SELECT 'PrioridadeDefault', '1', 1 FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM AdminParameter WHERE CodParameter = 'PrioridadeDefault');

-- Grupo dos candidatos: o registo (RegistoCandidato) junta-lhe as contas novas (IDGrupo 17).
INSERT IGNORE INTO AdminAccount (IDAccount, Account, Description, Password, IsGroup, Email, Desactivado, IDEmpresaDefault, IDFilialDefault)
VALUES (17, 'Candidatos', 'Candidatos', '', 1, NULL, 0, 1, 1);
INSERT IGNORE INTO AdminAccountEmpresaFilial (IDAccount, IDEmpresa, IDFilial) VALUES (17, 1, 1);
INSERT IGNORE INTO AdminPermissionGranted (IDEmpresa, IDApplication, IDAccount) VALUES (1, 1, 17);

-- Os candidatos vêem o módulo (100) e cada área, grupo e ecrã do menu (App_Data: 110 a 162).
INSERT IGNORE INTO AdminNavigationGranted (IDAccount, P) VALUES (17, 100),
    (17, 110), (17, 111), (17, 112), (17, 120), (17, 121), (17, 122), (17, 130), (17, 131), (17, 132),
    (17, 140), (17, 141), (17, 142), (17, 150), (17, 151), (17, 152), (17, 160), (17, 161), (17, 162);

INSERT IGNORE INTO Helper (HelperName, HelperHTML) VALUES
    ('Login', '<h3>Login</h3><p>Indique o e-mail com que se registou e a sua password e carregue em <b>Entrar</b>.</p><p>Se se esqueceu da password, use <i>Pedir nova password</i>: receberá por e-mail uma ligação para definir outra.</p>'),
    ('Registo Candidato', '<h3>Registo de candidato</h3><p>Preencha o nome, o e-mail e a password (duas vezes) e grave.</p><p>Receberá um e-mail com uma ligação: só depois de a seguir o registo fica finalizado e pode entrar na aplicação.</p>'),
    ('Finalização Registo Candidato', '<h3>Finalização do registo</h3><p>Este ecrã abre pela ligação do e-mail de registo e activa a sua conta.</p><p>Depois pode entrar com o seu e-mail e a password que escolheu.</p>'),
    ('Pedido Nova Password', '<h3>Pedido de nova password</h3><p>Indique o e-mail da sua conta. Receberá um e-mail com uma ligação para definir uma nova password.</p>'),
    ('Alterar Password', '<h3>Alterar password</h3><p>Indique o e-mail, a password antiga e a nova password (duas vezes).</p><p>Se chegou aqui pela ligação do pedido de nova password, a password antiga não é pedida.</p>'),
    ('Home', '<h3>Página inicial</h3><p>Mostra os dados do candidato associado à sua conta. Use o menu para as inscrições em exame, os requerimentos e os pagamentos.</p>'),
    ('Alteração de dados do Utilizador', '<h3>Dados do utilizador</h3><p>Altere o login, o nome ou o e-mail da sua conta, ou defina uma nova password, e grave.</p>'),
    ('Ajuda', '<h3>Ajuda</h3><p>O botão de ajuda da barra de título abre o texto de ajuda do ecrã em que está.</p>'),
    ('Em Construção', '<h3>Em construção</h3><p>Este ecrã ainda não está disponível. Volte à página inicial.</p>'),
    ('Entidades', '<h3>Dados da entidade</h3><p>Marque a caixa de cada dado a alterar, corrija-o e carregue em <b>Gravar</b>. As alterações ficam associadas ao requerimento em curso.</p>');

INSERT IGNORE INTO ValoresDefault (NomeDefault, ValorDefault) VALUES
    ('IDENTIDADEINTERNA', '1'),
    ('TipoDocumentoBI', '1'),
    ('IDPRODUTOINSCRICAO', '1'),
    ('PaisPortugal', '1'),
    ('NrLinhasExtraPauta', '5'),
    ('ID1CHAMADA', '1'),
    ('IDTIPOMOEDA', '1'),
    ('ModoPagDinheiro', '1'),
    ('MotAlteracaoNovaEntidade', '1'),
    ('EpocaExcepcional', '2'),
    ('IDADEMINIMA', '16'),
    ('EmailSMTP', 'localhost'),
    ('emailFrom', 'portal.inscricoes@localhost'),
    ('passWordEmail', ''),
    ('CodPostalDefault', '1000-001'),
    ('ConnectionStringCPSys', ''),
    ('EmailSMTPPorta', '25'),
    ('EmailSmtpSSL', 'false'),
    ('PortugalID', '1'),
    ('TAXABILHETE', '2'),
    ('IDUtilizadorSistema', '1');

-- Listas (Empresas 5, Utilizadores 23 e Filiais 52 vêm das tabelas Admin*; Anos 16 e Meses 17 são
-- feitas pela própria combo).
INSERT IGNORE INTO DropDowns (TipoDados, ID, Texto, IDPai) VALUES
    -- 1 Distritos
    (1, 1, 'Aveiro', NULL), (1, 2, 'Beja', NULL), (1, 3, 'Braga', NULL), (1, 4, 'Bragança', NULL),
    (1, 5, 'Castelo Branco', NULL), (1, 6, 'Coimbra', NULL), (1, 7, 'Évora', NULL), (1, 8, 'Faro', NULL),
    (1, 9, 'Guarda', NULL), (1, 10, 'Leiria', NULL), (1, 11, 'Lisboa', NULL), (1, 12, 'Portalegre', NULL),
    (1, 13, 'Porto', NULL), (1, 14, 'Santarém', NULL), (1, 15, 'Setúbal', NULL), (1, 16, 'Viana do Castelo', NULL),
    (1, 17, 'Vila Real', NULL), (1, 18, 'Viseu', NULL),
    -- 2 TiposExame
    (2, 1, 'Carta de caçador - armas de fogo', NULL), (2, 2, 'Carta de caçador - arco e besta', NULL),
    (2, 3, 'Carta de caçador - aves de presa', NULL),
    -- 3 TiposMoeda
    (3, 1, 'Euro', NULL),
    -- 4 DocumentosIdentificacao
    (4, 1, 'Bilhete de Identidade', NULL), (4, 2, 'Cartão de Cidadão', NULL), (4, 3, 'Passaporte', NULL),
    (4, 4, 'Autorização de Residência', NULL),
    -- 6 EntidadeMultibanco
    (6, 1, '10611', NULL),
    -- 7 Entidades
    (7, 1, 'ICNF - Instituto da Conservação da Natureza e das Florestas', NULL),
    (7, 2, 'GNR - Guarda Nacional Republicana', NULL),
    -- 8 Fases
    (8, 1, '1ª Fase', NULL), (8, 2, '2ª Fase', NULL),
    -- 9 Impostos
    (9, 1, 'IVA - taxa normal (23%)', NULL), (9, 2, 'IVA - taxa intermédia (13%)', NULL),
    (9, 3, 'IVA - taxa reduzida (6%)', NULL), (9, 4, 'Isento de IVA', NULL),
    -- 10 ModoPagamento
    (10, 1, 'Dinheiro', NULL), (10, 2, 'Multibanco', NULL), (10, 3, 'Cheque', NULL), (10, 4, 'Transferência bancária', NULL),
    -- 11 MotivosGuia
    (11, 1, 'Inscrição em exame', NULL), (11, 2, 'Emissão de carta de caçador', NULL), (11, 3, 'Renovação de carta de caçador', NULL),
    -- 12 Paises (Portugal 1; os outros pelo código numérico ISO 3166)
    (12, 1, 'Portugal', NULL), (12, 724, 'Espanha', NULL), (12, 250, 'França', NULL), (12, 276, 'Alemanha', NULL),
    (12, 826, 'Reino Unido', NULL), (12, 76, 'Brasil', NULL), (12, 24, 'Angola', NULL), (12, 132, 'Cabo Verde', NULL),
    (12, 508, 'Moçambique', NULL),
    -- 13 Epocas
    (13, 1, 'Época normal', NULL), (13, 2, 'Época excepcional', NULL),
    -- 14 Chamadas
    (14, 1, '1ª Chamada', NULL), (14, 2, '2ª Chamada', NULL),
    -- 15 TiposProva
    (15, 1, 'Prova teórica', NULL), (15, 2, 'Prova prática', NULL),
    -- 18 TiposEntidade
    (18, 1, 'Pessoa singular', NULL), (18, 2, 'Pessoa colectiva', NULL),
    -- 19 MotivosModificacao
    (19, 1, 'Nova entidade', NULL), (19, 2, 'Alteração de morada', NULL), (19, 3, 'Correcção de dados pessoais', NULL),
    -- 20 Nacionalidades
    (20, 1, 'Portuguesa', NULL), (20, 724, 'Espanhola', NULL), (20, 250, 'Francesa', NULL), (20, 76, 'Brasileira', NULL),
    (20, 24, 'Angolana', NULL), (20, 132, 'Cabo-verdiana', NULL),
    -- 21 Concelhos (IDPai = distrito)
    (21, 105, 'Aveiro', 1), (21, 205, 'Beja', 2), (21, 303, 'Braga', 3), (21, 603, 'Coimbra', 6), (21, 705, 'Évora', 7),
    (21, 805, 'Faro', 8), (21, 1105, 'Cascais', 11), (21, 1106, 'Lisboa', 11), (21, 1110, 'Oeiras', 11),
    (21, 1111, 'Sintra', 11), (21, 1312, 'Porto', 13), (21, 1317, 'Vila Nova de Gaia', 13), (21, 1512, 'Setúbal', 15),
    -- 22 Freguesias (IDPai = concelho)
    (22, 110601, 'Ajuda', 1106), (22, 110602, 'Alcântara', 1106), (22, 110603, 'Alvalade', 1106),
    (22, 110604, 'Areeiro', 1106), (22, 110605, 'Arroios', 1106), (22, 110606, 'Avenidas Novas', 1106),
    (22, 110607, 'Belém', 1106), (22, 110608, 'Benfica', 1106),
    (22, 131201, 'Bonfim', 1312), (22, 131202, 'Campanhã', 1312), (22, 131203, 'Paranhos', 1312), (22, 131204, 'Ramalde', 1312),
    (22, 80501, 'Montenegro', 805), (22, 80502, 'Santa Bárbara de Nexe', 805), (22, 80503, 'Conceição e Estoi', 805),
    (22, 60301, 'Santo António dos Olivais', 603), (22, 60302, 'Eiras e São Paulo de Frades', 603),
    -- 24 TiposRequerimento
    (24, 1, 'Emissão de carta de caçador', NULL), (24, 2, '2ª via da carta de caçador', NULL),
    (24, 3, 'Renovação da carta de caçador', NULL), (24, 4, 'Averbamento de nova classe', NULL),
    -- 25 SituacoesCarta
    (25, 1, 'Válida', NULL), (25, 2, 'Caducada', NULL), (25, 3, 'Suspensa', NULL), (25, 4, 'Cassada', NULL),
    -- 26 SituacoesRequerimento
    (26, 1, 'Pendente', NULL), (26, 2, 'Em análise', NULL), (26, 3, 'Deferido', NULL), (26, 4, 'Indeferido', NULL),
    -- 27 ProdutosServicos
    (27, 1, 'Inscrição em exame', NULL), (27, 2, 'Taxa de bilhete de exame', NULL),
    (27, 3, 'Emissão de carta de caçador', NULL), (27, 4, '2ª via de carta de caçador', NULL),
    -- 28 ProdutosServicosUnidades
    (28, 1, 'Unidade', NULL), (28, 2, 'Serviço', NULL),
    -- 29 ProdutosServicosGrupos
    (29, 1, 'Exames', NULL), (29, 2, 'Cartas de caçador', NULL),
    -- 30 ProdutosServicosTipos
    (30, 1, 'Produto', NULL), (30, 2, 'Serviço', NULL), (30, 3, 'Taxa', NULL),
    -- 31 ModalidadePrestacaoServicos
    (31, 1, 'Presencial', NULL), (31, 2, 'Por correio', NULL), (31, 3, 'Online', NULL),
    -- 32 TiposDocRequerimento
    (32, 1, 'Documento de identificação', NULL), (32, 2, 'Atestado médico', NULL),
    (32, 3, 'Certificado de registo criminal', NULL), (32, 4, 'Fotografia', NULL),
    -- 33 CondicoesPedidoDocumento
    (33, 1, 'Obrigatório', NULL), (33, 2, 'Facultativo', NULL),
    -- 34 ProcessosWF
    (34, 1, 'Inscrição em exame', NULL), (34, 2, 'Requerimento de carta de caçador', NULL),
    -- 35 INF_TiposProcesso
    (35, 1, 'Contra-ordenação', NULL), (35, 2, 'Processo-crime', NULL),
    -- 36 INF_TiposInfraccao
    (36, 1, 'Caçar sem carta de caçador', NULL), (36, 2, 'Caçar fora da época venatória', NULL),
    (36, 3, 'Caçar sem seguro de responsabilidade civil', NULL),
    -- 37 INF_EntidadesAutuantes
    (37, 1, 'GNR - SEPNA', NULL), (37, 2, 'PSP', NULL), (37, 3, 'Vigilantes da Natureza', NULL),
    -- 38 INF_MotivosFecho
    (38, 1, 'Pagamento voluntário da coima', NULL), (38, 2, 'Arquivamento', NULL), (38, 3, 'Decisão condenatória', NULL),
    -- 39 INF_PCrimeDecisoes
    (39, 1, 'Condenação', NULL), (39, 2, 'Absolvição', NULL), (39, 3, 'Arquivamento', NULL),
    -- 40 INF_Tribunais
    (40, 1, 'Tribunal Judicial da Comarca de Lisboa', NULL), (40, 2, 'Tribunal Judicial da Comarca do Porto', NULL),
    (40, 3, 'Tribunal Judicial da Comarca de Évora', NULL),
    -- 41 Circunscricoes
    (41, 1, 'Circunscrição Florestal do Norte', NULL), (41, 2, 'Circunscrição Florestal do Centro', NULL),
    (41, 3, 'Circunscrição Florestal do Sul', NULL),
    -- 42 TipoZonaCaca
    (42, 1, 'Zona de Caça Nacional', NULL), (42, 2, 'Zona de Caça Municipal', NULL),
    (42, 3, 'Zona de Caça Associativa', NULL), (42, 4, 'Zona de Caça Turística', NULL),
    -- 43 SituacoesZonaCaca
    (43, 1, 'Activa', NULL), (43, 2, 'Suspensa', NULL), (43, 3, 'Extinta', NULL),
    -- 44 EstadosGuiaSubstituicao
    (44, 1, 'Emitida', NULL), (44, 2, 'Paga', NULL), (44, 3, 'Anulada', NULL),
    -- 45 Propriedades
    (45, 1, 'Herdade do Monte Novo', NULL), (45, 2, 'Quinta da Ribeira', NULL),
    -- 46 INF_TiposDiligencia
    (46, 1, 'Inquirição de testemunhas', NULL), (46, 2, 'Notificação do arguido', NULL), (46, 3, 'Pedido de informação', NULL),
    -- 47 INF_DecisoesCategorias
    (47, 1, 'Coima', NULL), (47, 2, 'Admoestação', NULL), (47, 3, 'Sanção acessória', NULL),
    -- 48 INF_Instrutores
    (48, 1, 'Ana Silva', NULL), (48, 2, 'João Santos', NULL),
    -- 49 INF_MotivosProrrogacao
    (49, 1, 'Diligências em curso', NULL), (49, 2, 'Complexidade do processo', NULL),
    -- 50 INF_EventosNotificacao
    (50, 1, 'Notificação da acusação', NULL), (50, 2, 'Notificação da decisão', NULL),
    -- 51 Seguradoras
    (51, 1, 'Fidelidade', NULL), (51, 2, 'Tranquilidade', NULL), (51, 3, 'Allianz Portugal', NULL),
    -- 53 EpocasVenatorias
    (53, 1, '2023/2024', NULL), (53, 2, '2024/2025', NULL), (53, 3, '2025/2026', NULL),
    -- 54 UnidadesOrganicas
    (54, 1, 'Departamento de Conservação da Natureza e Florestas do Norte', NULL),
    (54, 2, 'Departamento de Conservação da Natureza e Florestas do Centro', NULL),
    (54, 3, 'Departamento de Conservação da Natureza e Florestas de Lisboa e Vale do Tejo', NULL),
    (54, 4, 'Departamento de Conservação da Natureza e Florestas do Alentejo', NULL),
    (54, 5, 'Departamento de Conservação da Natureza e Florestas do Algarve', NULL),
    -- 55 TipoRequerimentoZC
    (55, 1, 'Criação de zona de caça', NULL), (55, 2, 'Renovação de zona de caça', NULL), (55, 3, 'Anexação de terrenos', NULL),
    -- 56 TiposPortarias
    (56, 1, 'Portaria de criação', NULL), (56, 2, 'Portaria de renovação', NULL), (56, 3, 'Portaria de extinção', NULL),
    -- 57 SituacoesRequerimentosZC
    (57, 1, 'Pendente', NULL), (57, 2, 'Deferido', NULL), (57, 3, 'Indeferido', NULL),
    -- 58 Nucleos
    (58, 1, 'Núcleo de Lisboa', NULL), (58, 2, 'Núcleo do Porto', NULL), (58, 3, 'Núcleo de Faro', NULL),
    -- 59 RegioesCinegeticas
    (59, 1, 'Região Cinegética do Norte', NULL), (59, 2, 'Região Cinegética do Centro', NULL),
    (59, 3, 'Região Cinegética de Lisboa e Vale do Tejo', NULL), (59, 4, 'Região Cinegética do Alentejo', NULL),
    (59, 5, 'Região Cinegética do Algarve', NULL),
    -- 60 CircuncricaoFlorestal
    (60, 1, 'Circunscrição Florestal do Norte', NULL), (60, 2, 'Circunscrição Florestal do Centro', NULL),
    (60, 3, 'Circunscrição Florestal do Sul', NULL),
    -- 61 Cartorios
    (61, 1, 'Cartório Notarial de Lisboa', NULL), (61, 2, 'Cartório Notarial do Porto', NULL),
    -- 62 EntidadesColectivas
    (62, 1, 'Associação de Caçadores do Minho', NULL), (62, 2, 'Clube de Caçadores de Évora', NULL),
    -- 63 EX_TiposExame
    (63, 1, 'Carta de caçador - armas de fogo', NULL), (63, 2, 'Carta de caçador - arco e besta', NULL),
    (63, 3, 'Carta de caçador - aves de presa', NULL),
    -- 64 TiposExame_2014
    (64, 1, 'Carta de caçador - armas de fogo', NULL), (64, 2, 'Carta de caçador - arco e besta', NULL),
    (64, 3, 'Carta de caçador - aves de presa', NULL),
    -- 65 TiposProva_2014
    (65, 1, 'Prova teórica', NULL), (65, 2, 'Prova prática', NULL),
    -- 66 Epocas_2014
    (66, 1, 'Época normal', NULL), (66, 2, 'Época excepcional', NULL),
    -- 67 Freguesias_2014 (IDPai = concelho)
    (67, 110601, 'Ajuda', 1106), (67, 110602, 'Alcântara', 1106), (67, 110603, 'Alvalade', 1106),
    (67, 110604, 'Areeiro', 1106), (67, 110605, 'Arroios', 1106), (67, 110606, 'Avenidas Novas', 1106),
    (67, 110607, 'Belém', 1106), (67, 110608, 'Benfica', 1106),
    (67, 131201, 'Bonfim', 1312), (67, 131202, 'Campanhã', 1312), (67, 131203, 'Paranhos', 1312), (67, 131204, 'Ramalde', 1312),
    (67, 80501, 'Montenegro', 805), (67, 80502, 'Santa Bárbara de Nexe', 805), (67, 80503, 'Conceição e Estoi', 805),
    (67, 60301, 'Santo António dos Olivais', 603), (67, 60302, 'Eiras e São Paulo de Frades', 603),
    -- 68 EX_Distritos
    (68, 1, 'Aveiro', NULL), (68, 2, 'Beja', NULL), (68, 3, 'Braga', NULL), (68, 4, 'Bragança', NULL),
    (68, 5, 'Castelo Branco', NULL), (68, 6, 'Coimbra', NULL), (68, 7, 'Évora', NULL), (68, 8, 'Faro', NULL),
    (68, 9, 'Guarda', NULL), (68, 10, 'Leiria', NULL), (68, 11, 'Lisboa', NULL), (68, 12, 'Portalegre', NULL),
    (68, 13, 'Porto', NULL), (68, 14, 'Santarém', NULL), (68, 15, 'Setúbal', NULL), (68, 16, 'Viana do Castelo', NULL),
    (68, 17, 'Vila Real', NULL), (68, 18, 'Viseu', NULL),
    -- 69 EX_DocumentosIdentificacao
    (69, 1, 'Bilhete de Identidade', NULL), (69, 2, 'Cartão de Cidadão', NULL), (69, 3, 'Passaporte', NULL),
    (69, 4, 'Autorização de Residência', NULL),
    -- 70 EstadosTExamesInscricoes
    (70, 1, 'Pendente de pagamento', NULL), (70, 2, 'Paga', NULL), (70, 3, 'Validada', NULL), (70, 4, 'Cancelada', NULL),
    -- 71 EstadosTExamesInscricoesItems
    (71, 1, 'Inscrito', NULL), (71, 2, 'Aprovado', NULL), (71, 3, 'Reprovado', NULL), (71, 4, 'Faltou', NULL),
    -- 72 PassosWFConsultaRequerimento
    (72, 1, 'Submetido', NULL), (72, 2, 'Em análise', NULL), (72, 3, 'Concluído', NULL);

-- ---------------------------------------------------------------------------------------------
-- Entidades e divisões administrativas
-- ---------------------------------------------------------------------------------------------
-- Países (IDPais = código numérico ISO 3166; Portugal = ValoresDefault PortugalID).
CREATE TABLE IF NOT EXISTS Paises (
    IDPais INT NOT NULL,
    Pais VARCHAR(100) NOT NULL,
    Nacionalidade VARCHAR(100) NULL,
    PRIMARY KEY (IDPais)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Tipos de documento de identificação (IDDI; 1 = Bilhete de Identidade, com dígito de controlo).
CREATE TABLE IF NOT EXISTS DocumentosIdentificacao (
    IDDI INT NOT NULL,
    Descricao VARCHAR(100) NOT NULL,
    PRIMARY KEY (IDDI)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Divisões administrativas: Nivel 1 distrito, 2 concelho, 3 freguesia; IDParent = divisão de cima.
-- Os IDs são os códigos DICOFRE (os mesmos das listas DropDowns); IDNucleo = núcleo do distrito.
CREATE TABLE IF NOT EXISTS DivisaoAdministrativa (
    IDDivisaoAdministrativa INT NOT NULL,
    Descricao VARCHAR(100) NOT NULL,
    Nivel TINYINT NOT NULL,
    IDParent INT NULL,
    CodDivisaoAdmin VARCHAR(6) NOT NULL,
    IDNucleo INT NULL,
    PRIMARY KEY (IDDivisaoAdministrativa),
    KEY IX_DivisaoAdministrativa_Parent (Nivel, IDParent),
    KEY IX_DivisaoAdministrativa_Cod (CodDivisaoAdmin)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Códigos postais portugueses (CPostal1-CPostal2, designação postal) e a freguesia (IDDA).
CREATE TABLE IF NOT EXISTS CodigosPostais (
    IDCodigoPostal INT NOT NULL AUTO_INCREMENT,
    CPostal1 CHAR(4) NOT NULL,
    CPostal2 CHAR(3) NOT NULL,
    Descricao VARCHAR(100) NOT NULL,
    IDDA INT NOT NULL,
    PRIMARY KEY (IDCodigoPostal),
    UNIQUE KEY UK_CodigosPostais (CPostal1, CPostal2),
    CONSTRAINT FK_CodigosPostais_DA FOREIGN KEY (IDDA) REFERENCES DivisaoAdministrativa (IDDivisaoAdministrativa)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS TiposEntidade (
    IDTiposEntidade INT NOT NULL,
    Descricao VARCHAR(100) NOT NULL,
    Singular TINYINT(1) NOT NULL DEFAULT 1,
    PRIMARY KEY (IDTiposEntidade)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Entidades (pessoas singulares e colectivas): identificação, morada de residência (P),
-- morada de contacto (A) e contactos. Morada portuguesa pelo IDCodigoPostal e freguesia (IDDA/IDDA2);
-- estrangeira pelos campos CPEstrangeiro*. Eliminado = apagada (as referências ficam).
CREATE TABLE IF NOT EXISTS Entidades (
    IDEntidade INT NOT NULL AUTO_INCREMENT,
    NomeEntidade VARCHAR(200) NOT NULL,
    NContribuinte VARCHAR(20) NULL,
    IDDI INT NULL,
    NDocDI VARCHAR(30) NULL,
    BICheckDigit VARCHAR(2) NULL,
    DtEmissaoDI DATE NULL,
    LocalEmissaoDI VARCHAR(100) NULL,
    DtValidadeDI DATE NULL,
    DtNascimento DATE NULL,
    Sexo CHAR(1) NULL,
    IDPaisNacionalidade INT NULL,
    IDServicoNucleo INT NULL,
    Cargo VARCHAR(100) NULL,
    MoradaP VARCHAR(200) NULL,
    LocalidadeP VARCHAR(100) NULL,
    IDCodigoPostalP INT NULL,
    IDPaisMoradaP INT NULL,
    IDDA INT NULL,
    CPostalP VARCHAR(10) NULL,
    CPostalPDesc VARCHAR(100) NULL,
    CPEstrangeiroP VARCHAR(20) NULL,
    CPEstgPDesc VARCHAR(100) NULL,
    MoradaA VARCHAR(200) NULL,
    LocalidadeA VARCHAR(100) NULL,
    IDCodigoPostalA INT NULL,
    IDPaisMoradaA INT NULL,
    IDDA2 INT NULL,
    CPostalA VARCHAR(10) NULL,
    CPostalADesc VARCHAR(100) NULL,
    CPEstrangeiroA VARCHAR(20) NULL,
    CPEstgADesc VARCHAR(100) NULL,
    Telefone1 VARCHAR(30) NULL,
    NomeContacto1 VARCHAR(100) NULL,
    Telefone2 VARCHAR(30) NULL,
    NomeContacto2 VARCHAR(100) NULL,
    Fax VARCHAR(30) NULL,
    Email VARCHAR(200) NULL,
    IdEmpresa INT NULL,
    Eliminado TINYINT(1) NOT NULL DEFAULT 0,
    DataCriacao DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    IDUserCriacao BIGINT NULL,
    DataAlteracao DATETIME NULL,
    IDUserAlteracao BIGINT NULL,
    PRIMARY KEY (IDEntidade),
    KEY IX_Entidades_NIF (NContribuinte),
    KEY IX_Entidades_Doc (IDDI, NDocDI),
    KEY IX_Entidades_Nome (NomeEntidade)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Tipos de cada entidade (candidato, caçador, entidade receptora...).
CREATE TABLE IF NOT EXISTS EntidadesTipoRelacao (
    IDEntidade INT NOT NULL,
    IDTiposEntidade INT NOT NULL,
    DataCriacao DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    IDUser BIGINT NULL,
    PRIMARY KEY (IDEntidade, IDTiposEntidade),
    CONSTRAINT FK_EntidadesTipoRelacao_Entidade FOREIGN KEY (IDEntidade) REFERENCES Entidades (IDEntidade) ON DELETE CASCADE,
    CONSTRAINT FK_EntidadesTipoRelacao_Tipo FOREIGN KEY (IDTiposEntidade) REFERENCES TiposEntidade (IDTiposEntidade)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Histórico das alterações de uma entidade: o que mudou, quem, quando e com que motivo.
CREATE TABLE IF NOT EXISTS EntidadesHistorico (
    IDHistorico BIGINT NOT NULL AUTO_INCREMENT,
    IDEntidade INT NOT NULL,
    DataAlteracao DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    Operacao VARCHAR(50) NOT NULL,
    IdMotivoAlteracao INT NULL,
    IDUser BIGINT NULL,
    Detalhe TEXT NULL,
    PRIMARY KEY (IDHistorico),
    KEY IX_EntidadesHistorico_Entidade (IDEntidade)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Alteração de dados pedida num requerimento (ecrã AlteracaoDadosEntidade): os valores novos; um
-- campo NULL não muda. Aplicada (DataAplicacao) quando o requerimento é deferido.
CREATE TABLE IF NOT EXISTS EntidadesAlteracaoDados (
    IdRequerimento BIGINT NOT NULL,
    IdEntidade INT NOT NULL,
    NomeEntidade VARCHAR(200) NULL,
    NIF VARCHAR(20) NULL,
    Morada VARCHAR(200) NULL,
    IdPais INT NULL,
    Localidade VARCHAR(100) NULL,
    CodigoPostal VARCHAR(20) NULL,
    Lugar VARCHAR(100) NULL,
    IdDistrito INT NULL,
    IdConcelho INT NULL,
    IdFreguesia INT NULL,
    DataNascimento DATE NULL,
    DataEmissaoCarta DATE NULL,
    DataValidade DATE NULL,
    XMLDadosEntidade TEXT NULL,
    IdAccount BIGINT NULL,
    DataPedido DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    DataAplicacao DATETIME NULL,
    PRIMARY KEY (IdRequerimento, IdEntidade),
    KEY IX_EntidadesAlteracaoDados_Entidade (IdEntidade)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Permissões extra de uma conta (AdminAccountExtrasFactory: coluna -> bool).
CREATE TABLE IF NOT EXISTS AdminAccountExtras (
    IDAccount INT NOT NULL,
    PermissaoForaData TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (IDAccount),
    CONSTRAINT FK_AdminAccountExtras_Account FOREIGN KEY (IDAccount) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

INSERT IGNORE INTO Paises (IDPais, Pais, Nacionalidade) VALUES
    (1, 'Portugal', 'Portuguesa'), (724, 'Espanha', 'Espanhola'), (250, 'França', 'Francesa'),
    (276, 'Alemanha', 'Alemã'), (826, 'Reino Unido', 'Britânica'), (76, 'Brasil', 'Brasileira'),
    (24, 'Angola', 'Angolana'), (132, 'Cabo Verde', 'Cabo-verdiana'), (508, 'Moçambique', 'Moçambicana');

INSERT IGNORE INTO DocumentosIdentificacao (IDDI, Descricao) VALUES
    (1, 'Bilhete de Identidade'), (2, 'Cartão de Cidadão'), (3, 'Passaporte'), (4, 'Autorização de Residência');

INSERT IGNORE INTO DivisaoAdministrativa (IDDivisaoAdministrativa, Descricao, Nivel, IDParent, CodDivisaoAdmin, IDNucleo) VALUES
    (1, 'Aveiro', 1, NULL, '01', 2), (2, 'Beja', 1, NULL, '02', 3), (3, 'Braga', 1, NULL, '03', 2),
    (4, 'Bragança', 1, NULL, '04', 2), (5, 'Castelo Branco', 1, NULL, '05', 1), (6, 'Coimbra', 1, NULL, '06', 1),
    (7, 'Évora', 1, NULL, '07', 3), (8, 'Faro', 1, NULL, '08', 3), (9, 'Guarda', 1, NULL, '09', 2),
    (10, 'Leiria', 1, NULL, '10', 1), (11, 'Lisboa', 1, NULL, '11', 1), (12, 'Portalegre', 1, NULL, '12', 3),
    (13, 'Porto', 1, NULL, '13', 2), (14, 'Santarém', 1, NULL, '14', 1), (15, 'Setúbal', 1, NULL, '15', 1),
    (16, 'Viana do Castelo', 1, NULL, '16', 2), (17, 'Vila Real', 1, NULL, '17', 2), (18, 'Viseu', 1, NULL, '18', 2),
    (105, 'Aveiro', 2, 1, '0105', NULL), (205, 'Beja', 2, 2, '0205', NULL), (303, 'Braga', 2, 3, '0303', NULL),
    (603, 'Coimbra', 2, 6, '0603', NULL), (705, 'Évora', 2, 7, '0705', NULL), (805, 'Faro', 2, 8, '0805', NULL),
    (1105, 'Cascais', 2, 11, '1105', NULL), (1106, 'Lisboa', 2, 11, '1106', NULL), (1110, 'Oeiras', 2, 11, '1110', NULL),
    (1111, 'Sintra', 2, 11, '1111', NULL), (1312, 'Porto', 2, 13, '1312', NULL), (1317, 'Vila Nova de Gaia', 2, 13, '1317', NULL),
    (1512, 'Setúbal', 2, 15, '1512', NULL),
    (110601, 'Ajuda', 3, 1106, '110601', NULL), (110602, 'Alcântara', 3, 1106, '110602', NULL),
    (110603, 'Alvalade', 3, 1106, '110603', NULL), (110604, 'Areeiro', 3, 1106, '110604', NULL),
    (110605, 'Arroios', 3, 1106, '110605', NULL), (110606, 'Avenidas Novas', 3, 1106, '110606', NULL),
    (110607, 'Belém', 3, 1106, '110607', NULL), (110608, 'Benfica', 3, 1106, '110608', NULL),
    (131201, 'Bonfim', 3, 1312, '131201', NULL), (131202, 'Campanhã', 3, 1312, '131202', NULL),
    (131203, 'Paranhos', 3, 1312, '131203', NULL), (131204, 'Ramalde', 3, 1312, '131204', NULL),
    (80501, 'Montenegro', 3, 805, '080501', NULL), (80502, 'Santa Bárbara de Nexe', 3, 805, '080502', NULL),
    (80503, 'Conceição e Estoi', 3, 805, '080503', NULL),
    (60301, 'Santo António dos Olivais', 3, 603, '060301', NULL), (60302, 'Eiras e São Paulo de Frades', 3, 603, '060302', NULL);

INSERT IGNORE INTO CodigosPostais (IDCodigoPostal, CPostal1, CPostal2, Descricao, IDDA) VALUES
    (1, '1000', '001', 'LISBOA', 110605), (2, '1300', '004', 'LISBOA', 110601), (3, '1350', '001', 'LISBOA', 110602),
    (4, '1400', '206', 'LISBOA', 110607), (5, '1500', '001', 'LISBOA', 110608), (6, '4000', '001', 'PORTO', 131201),
    (7, '4200', '001', 'PORTO', 131203), (8, '8000', '001', 'FARO', 80501), (9, '3000', '001', 'COIMBRA', 60301);

INSERT IGNORE INTO TiposEntidade (IDTiposEntidade, Descricao, Singular) VALUES
    (1, 'Candidato', 1), (2, 'Caçador', 1), (3, 'Entidade receptora', 0), (4, 'Entidade emissora', 0);

-- Entidades internas (receptoras/emissoras: listas DropDowns 7) e os dois candidatos de exemplo:
-- 101 com segundo número (dígito de controlo do BI) e datas, 102 sem eles.
INSERT IGNORE INTO Entidades (IDEntidade, NomeEntidade, NContribuinte, IDDI, NDocDI, BICheckDigit, DtEmissaoDI, LocalEmissaoDI,
    DtValidadeDI, DtNascimento, Sexo, IDPaisNacionalidade, IDServicoNucleo, MoradaP, LocalidadeP, IDCodigoPostalP, IDPaisMoradaP, IDDA,
    MoradaA, LocalidadeA, IDCodigoPostalA, IDPaisMoradaA, IDDA2, Telefone1, NomeContacto1, Email, IdEmpresa) VALUES
    (1, 'ICNF - Instituto da Conservação da Natureza e das Florestas', '510342647', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 1,
     'Avenida da República, 16', 'Lisboa', 1, 1, 110605, NULL, NULL, NULL, NULL, NULL, '213507900', NULL, 'icnf@localhost', 1),
    (2, 'GNR - Guarda Nacional Republicana', '600008878', NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL, 1, 1,
     'Largo do Carmo', 'Lisboa', 1, 1, 110605, NULL, NULL, NULL, NULL, NULL, '213217000', NULL, 'gnr@localhost', 1),
    (101, 'Manuel Joaquim Ferreira', '123456789', 1, '10234567', '4', '2019-03-12', 'Lisboa', '2029-03-12', '1980-05-17', 'M', 1, 1,
     'Rua da Junqueira, 12, 2º Esq.', 'Lisboa', 4, 1, 110607, 'Rua do Bonjardim, 100', 'Porto', 6, 1, 131201,
     '912345678', 'Manuel Ferreira', 'manuel.ferreira@localhost', 1),
    (102, 'Ana Sofia Martins', '234567899', 2, '13579246', NULL, NULL, NULL, NULL, NULL, 'F', 1, 1,
     'Rua de Santa Catarina, 45', 'Porto', 7, 1, 131203, NULL, NULL, NULL, NULL, NULL,
     '934567890', NULL, 'ana.martins@localhost', 1);

INSERT IGNORE INTO EntidadesTipoRelacao (IDEntidade, IDTiposEntidade) VALUES (1, 3), (1, 4), (2, 3), (101, 1), (101, 2), (102, 1);

-- Contas dos dois candidatos (grupo Candidatos 17); password "Teste123" na cifra do portal.
INSERT IGNORE INTO AdminAccount (IDAccount, Account, Description, Password, IsGroup, Email, Desactivado, IDEmpresaDefault, IDFilialDefault, DataPassword)
VALUES (101, 'manuel.ferreira@localhost', 'Manuel Joaquim Ferreira', '', 0, 'manuel.ferreira@localhost', 0, 1, 1, NOW()),
       (102, 'ana.martins@localhost', 'Ana Sofia Martins', '', 0, 'ana.martins@localhost', 0, 1, 1, NOW());
INSERT IGNORE INTO AdminAccountGroup (IDAccount, IDGroup) VALUES (101, 17), (102, 17);
INSERT IGNORE INTO AdminAccountEmpresaFilial (IDAccount, IDEmpresa, IDFilial) VALUES (101, 1, 1), (102, 1, 1);
INSERT IGNORE INTO AccountEntidade (IDAccount, IDEntidade) VALUES (101, 101), (102, 102);
INSERT IGNORE INTO AdminAccountExtras (IDAccount, PermissaoForaData) VALUES (101, 0), (102, 0);

-- ---------------------------------------------------------------------------------------------
-- Exames, planos, sessões, inscrições, ordens de pagamento, produtos e taxas
-- ---------------------------------------------------------------------------------------------
-- Impostos (taxa em %) e produtos/serviços cobrados (Valor sem imposto).
CREATE TABLE IF NOT EXISTS Impostos (
    IDImposto INT NOT NULL,
    Descricao VARCHAR(100) NOT NULL,
    Taxa DECIMAL(5,2) NOT NULL DEFAULT 0,
    Estado INT NOT NULL DEFAULT 1,
    PRIMARY KEY (IDImposto)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS ProdutosServicos (
    IDProduto INT NOT NULL,
    Descricao VARCHAR(200) NOT NULL,
    Valor DECIMAL(10,2) NOT NULL DEFAULT 0,
    IDImpostos INT NULL,
    IDUnidade INT NULL,
    IDGrupoProdutos INT NULL,
    IDTipoProdutos INT NULL,
    Estado INT NOT NULL DEFAULT 1,
    PRIMARY KEY (IDProduto)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Exames (tipos de exame) e tipos de prova; IDProduto é o produto cobrado na inscrição.
CREATE TABLE IF NOT EXISTS TiposExame (
    IDTipoExame INT NOT NULL,
    Descricao VARCHAR(200) NOT NULL,
    IDProduto INT NULL,
    IDApplication INT NULL,
    Estado INT NOT NULL DEFAULT 1,
    PRIMARY KEY (IDTipoExame)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS TiposProva (
    IDTipoProva INT NOT NULL,
    Descricao VARCHAR(100) NOT NULL,
    Estado INT NOT NULL DEFAULT 1,
    PRIMARY KEY (IDTipoProva)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Planos de exame = sessões: local, data, vagas e distrito; inscrições abertas de DataInscricaoInicio
-- (DataExameSup) até à véspera de DataInscricaoFim (DataExameInf). Valor: preço da sessão sem imposto
-- (NULL = preço do produto do tipo de exame). IDPlanoNacionalExames: fase.
-- Status: 1 planeado, 2 realizado, 3 resultados confirmados, 0 anulado.
CREATE TABLE IF NOT EXISTS PlanoExame (
    IDPlanoExame INT NOT NULL AUTO_INCREMENT,
    IDPlanoNacionalExames INT NULL,
    Ano INT NOT NULL,
    IDEpoca INT NOT NULL,
    IDChamada INT NOT NULL DEFAULT 1,
    IDTipoExame INT NOT NULL,
    IDTipoProva INT NOT NULL,
    IDDistrito INT NOT NULL,
    LocalExame VARCHAR(200) NOT NULL,
    MoradaExame VARCHAR(200) NULL,
    DataHoraExame DATETIME NOT NULL,
    DataInscricaoInicio DATE NOT NULL,
    DataInscricaoFim DATE NOT NULL,
    Vagas INT NOT NULL DEFAULT 0,
    Valor DECIMAL(10,2) NULL,
    Status INT NOT NULL DEFAULT 1,
    Pauta LONGBLOB NULL,
    PautaFileType VARCHAR(20) NULL,
    IDUser BIGINT NULL,
    DataRegisto DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDPlanoExame),
    KEY IX_PlanoExame_Sessao (Ano, IDEpoca, IDTipoExame, IDTipoProva, IDChamada, IDDistrito)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Ordens de pagamento (liquidação). IDStatus: 1 por pagar, 2 paga, 3 anulada.
CREATE TABLE IF NOT EXISTS OrdensLiquidacao (
    IDNLiquidacao BIGINT NOT NULL AUTO_INCREMENT,
    IDEntidadeUtente BIGINT NULL,
    IDEntidadeReceptora BIGINT NULL,
    IDEntidadeRecDados BIGINT NULL,
    DataResumoOL DATETIME NULL,
    UtenteDataPagamento DATETIME NULL,
    UtenteIDModoPagamento INT NULL,
    UtenteNumeroDocPagamento VARCHAR(50) NULL,
    UtenteIDZonaInterBancaria INT NULL,
    PrestServDataVencimento DATETIME NULL,
    PrestServDataRecebimento DATETIME NULL,
    PrestServIDModoPagamento INT NULL,
    PrestServNumeroDocPagamento INT NULL,
    PrestServBancoCheques INT NULL,
    PrestServIDZonaInterbanc INT NULL,
    PrestServNIB VARCHAR(50) NULL,
    EntidadeMB VARCHAR(10) NULL,
    ReferenciaMB VARCHAR(20) NULL,
    ValorSemImposto DECIMAL(10,2) NOT NULL DEFAULT 0,
    ValorImposto DECIMAL(10,2) NOT NULL DEFAULT 0,
    ValorTotal DECIMAL(10,2) NOT NULL DEFAULT 0,
    IDStatus INT NOT NULL DEFAULT 1,
    IDUser BIGINT NULL,
    DataRegisto DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDNLiquidacao),
    KEY IX_OrdensLiquidacao_Utente (IDEntidadeUtente, IDStatus)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS OrdensLiquidacaoItems (
    IDNLiquidacaoItem BIGINT NOT NULL AUTO_INCREMENT,
    IDNLiquidacao BIGINT NOT NULL,
    IDProduto INT NULL,
    Descricao VARCHAR(200) NOT NULL,
    Quantidade INT NOT NULL DEFAULT 1,
    Valor DECIMAL(10,2) NOT NULL DEFAULT 0,
    Taxa DECIMAL(5,2) NOT NULL DEFAULT 0,
    ValorImposto DECIMAL(10,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (IDNLiquidacaoItem),
    KEY IX_OrdensLiquidacaoItems_OL (IDNLiquidacao),
    CONSTRAINT FK_OLItems_OL FOREIGN KEY (IDNLiquidacao) REFERENCES OrdensLiquidacao (IDNLiquidacao) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Inscrições em exame. IDStatus (DropDowns 70): 1 pendente de pagamento, 2 paga, 3 validada, 4 cancelada.
CREATE TABLE IF NOT EXISTS Inscricoes (
    IDInscricao BIGINT NOT NULL AUTO_INCREMENT,
    RefInscricaoNum VARCHAR(30) NULL,
    IDApplication INT NULL,
    IDEntidadeUtente BIGINT NOT NULL,
    IDEntidadeRecepcao BIGINT NULL,
    IDEntidadeRecolhaDados BIGINT NULL,
    IDEntidadeEmissora BIGINT NULL,
    IDContrato INT NULL,
    Ano INT NULL,
    IDEpoca INT NULL,
    DataInscricao DATETIME NULL,
    DataRecepcao DATETIME NULL,
    DataRecolhaDados DATETIME NULL,
    NumeroCartaCacador VARCHAR(30) NULL,
    SabeLer TINYINT(1) NOT NULL DEFAULT 1,
    IDServicoNucleo INT NULL,
    IDDistrito INT NULL,
    IDMetodo INT NULL,
    NDocPagamento VARCHAR(50) NULL,
    IDNLiquidacao BIGINT NULL,
    IDStatus INT NOT NULL DEFAULT 1,
    DocsValidados TINYINT(1) NULL,
    Observacoes VARCHAR(1000) NULL,
    IDUser BIGINT NULL,
    DataRegisto DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    IDUserAlteracao BIGINT NULL,
    DataAlteracao DATETIME NULL,
    PRIMARY KEY (IDInscricao),
    KEY IX_Inscricoes_Entidade (IDEntidadeUtente, IDStatus),
    KEY IX_Inscricoes_OL (IDNLiquidacao)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Sessões (planos de exame) de cada inscrição. IDStatus (DropDowns 71): 1 inscrito, 2 aprovado,
-- 3 reprovado, 4 faltou, 5 cancelado.
CREATE TABLE IF NOT EXISTS InscricoesItems (
    IDInscricaoExames BIGINT NOT NULL AUTO_INCREMENT,
    IDInscricao BIGINT NOT NULL,
    IDPlanoExame INT NOT NULL,
    IDProduto INT NULL,
    Valor DECIMAL(10,2) NOT NULL DEFAULT 0,
    IDStatus INT NOT NULL DEFAULT 1,
    NumeroConvocatoria INT NULL,
    IDUser BIGINT NULL,
    DataRegisto DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDInscricaoExames),
    KEY IX_InscricoesItems_Inscricao (IDInscricao),
    KEY IX_InscricoesItems_Plano (IDPlanoExame),
    CONSTRAINT FK_InscricoesItems_Inscricao FOREIGN KEY (IDInscricao) REFERENCES Inscricoes (IDInscricao) ON DELETE CASCADE,
    CONSTRAINT FK_InscricoesItems_Plano FOREIGN KEY (IDPlanoExame) REFERENCES PlanoExame (IDPlanoExame)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Documentos da inscrição. TabelaTipoDoc/IDTipoDocumento: 'DocumentosIdentificacao' (DropDowns 69) ou
-- 'GCC_DocumentosRequerimento' (DropDowns 32: 2 atestado médico, 3 registo criminal). DataEmissao: data
-- de emissão (ou de validade, no documento de identificação). Validado: NULL por apreciar, 1/0.
CREATE TABLE IF NOT EXISTS InscricoesDocumentos (
    IDDocumento BIGINT NOT NULL AUTO_INCREMENT,
    IDInscricao BIGINT NULL,
    IDEntidade BIGINT NOT NULL,
    TabelaTipoDoc VARCHAR(50) NOT NULL,
    IDTipoDocumento INT NOT NULL,
    FileName VARCHAR(255) NULL,
    FileType VARCHAR(20) NULL,
    Ficheiro LONGBLOB NULL,
    DataEmissao DATETIME NULL,
    Validado TINYINT(1) NULL,
    Observacoes VARCHAR(1000) NULL,
    IDUser BIGINT NULL,
    DataRegisto DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    IDUserValidacao BIGINT NULL,
    DataValidacao DATETIME NULL,
    PRIMARY KEY (IDDocumento),
    KEY IX_InscricoesDocumentos_Inscricao (IDInscricao),
    KEY IX_InscricoesDocumentos_Entidade (IDEntidade)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Observações-tipo da validação documental.
CREATE TABLE IF NOT EXISTS ObservacoesValidacaoDocumento (
    IDObservacao INT NOT NULL,
    Observacao VARCHAR(200) NOT NULL,
    PRIMARY KEY (IDObservacao)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

INSERT IGNORE INTO Impostos (IDImposto, Descricao, Taxa) VALUES
    (1, 'IVA - taxa normal', 23.00), (2, 'IVA - taxa intermédia', 13.00), (3, 'IVA - taxa reduzida', 6.00), (4, 'Isento de IVA', 0.00);
INSERT IGNORE INTO ProdutosServicos (IDProduto, Descricao, Valor, IDImpostos, IDUnidade, IDGrupoProdutos, IDTipoProdutos) VALUES
    (1, 'Inscrição em exame', 50.00, 4, 1, 1, 2), (2, 'Taxa de bilhete de exame', 2.50, 1, 1, 1, 3),
    (3, 'Emissão de carta de caçador', 30.00, 4, 1, 2, 2), (4, '2ª via de carta de caçador', 15.00, 4, 1, 2, 2);
INSERT IGNORE INTO TiposExame (IDTipoExame, Descricao, IDProduto, IDApplication) VALUES
    (1, 'Carta de caçador - armas de fogo', 1, 1), (2, 'Carta de caçador - arco e besta', 1, 1),
    (3, 'Carta de caçador - aves de presa', 1, 1), (11, 'Carta de caçador - exame de aptidão', 1, 1);
INSERT IGNORE INTO TiposProva (IDTipoProva, Descricao) VALUES (1, 'Prova teórica'), (2, 'Prova prática');
INSERT IGNORE INTO ObservacoesValidacaoDocumento (IDObservacao, Observacao) VALUES
    (1, 'Documento ilegível'), (2, 'Documento fora de validade'), (3, 'Documento não corresponde ao pedido');

-- Sessões de exame de tipo 11, prova 1: doze em Lisboa (mais de uma página), três no Porto, uma em Faro.
-- Datas relativas ao carregamento, só na primeira vez (inscrições abertas desde há 10 dias até daqui a 30).
INSERT INTO PlanoExame (IDPlanoExame, Ano, IDEpoca, IDChamada, IDTipoExame, IDTipoProva, IDDistrito, LocalExame, MoradaExame,
    DataHoraExame, DataInscricaoInicio, DataInscricaoFim, Vagas, Valor, Status)
SELECT n, YEAR(CURDATE()), 1, 1, 11, 1, d, l, m, CURDATE() + INTERVAL (30 + n) DAY + INTERVAL 10 HOUR,
       CURDATE() - INTERVAL 10 DAY, CURDATE() + INTERVAL 30 DAY, 20, 40.00 + n, 1
FROM (SELECT 1 n, 11 d, 'Lisboa' l, 'Av. da República, 16' m UNION ALL SELECT 2, 11, 'Lisboa', 'Av. da República, 16'
      UNION ALL SELECT 3, 11, 'Oeiras', 'Rua Cândido dos Reis, 3' UNION ALL SELECT 4, 11, 'Sintra', 'Largo D. Pedro IV, 1'
      UNION ALL SELECT 5, 11, 'Cascais', 'Praça 5 de Outubro, 9' UNION ALL SELECT 6, 11, 'Lisboa', 'Av. da República, 16'
      UNION ALL SELECT 7, 11, 'Oeiras', 'Rua Cândido dos Reis, 3' UNION ALL SELECT 8, 11, 'Sintra', 'Largo D. Pedro IV, 1'
      UNION ALL SELECT 9, 11, 'Cascais', 'Praça 5 de Outubro, 9' UNION ALL SELECT 10, 11, 'Lisboa', 'Av. da República, 16'
      UNION ALL SELECT 11, 11, 'Oeiras', 'Rua Cândido dos Reis, 3' UNION ALL SELECT 12, 11, 'Lisboa', 'Av. da República, 16'
      UNION ALL SELECT 13, 13, 'Porto', 'Rua de Santa Catarina, 100' UNION ALL SELECT 14, 13, 'Vila Nova de Gaia', 'Av. da República, 50'
      UNION ALL SELECT 15, 13, 'Porto', 'Rua de Santa Catarina, 100' UNION ALL SELECT 16, 8, 'Faro', 'Rua de Santo António, 20') s
WHERE NOT EXISTS (SELECT 1 FROM PlanoExame);

-- A candidata 102 tem uma inscrição pendente (sessão 13, Porto) com a ordem de pagamento por pagar.
INSERT IGNORE INTO OrdensLiquidacao (IDNLiquidacao, IDEntidadeUtente, IDEntidadeReceptora, DataResumoOL, PrestServDataVencimento,
    EntidadeMB, ReferenciaMB, ValorSemImposto, ValorImposto, ValorTotal, IDStatus, IDUser)
VALUES (1, 102, 1, NOW(), CURDATE() + INTERVAL 10 DAY, '10611', '000000001', 53.00, 12.19, 65.19, 1, 102);
INSERT IGNORE INTO OrdensLiquidacaoItems (IDNLiquidacaoItem, IDNLiquidacao, IDProduto, Descricao, Quantidade, Valor, Taxa, ValorImposto)
VALUES (1, 1, 1, 'Carta de caçador - exame de aptidão - Prova teórica (Porto)', 1, 53.00, 23.00, 12.19);
INSERT IGNORE INTO Inscricoes (IDInscricao, RefInscricaoNum, IDApplication, IDEntidadeUtente, IDEntidadeRecepcao, IDEntidadeRecolhaDados,
    IDEntidadeEmissora, Ano, IDEpoca, DataInscricao, DataRecepcao, SabeLer, IDDistrito, IDMetodo, IDNLiquidacao, IDStatus, IDUser)
SELECT 1, CONCAT(Ano, '/000001'), 1, 102, 1, 1, 102, Ano, IDEpoca, NOW(), NOW(), 1, IDDistrito, 4, 1, 1, 102
FROM PlanoExame WHERE IDPlanoExame = 13;
INSERT IGNORE INTO InscricoesItems (IDInscricaoExames, IDInscricao, IDPlanoExame, IDProduto, Valor, IDStatus, IDUser)
SELECT 1, 1, 13, 1, 53.00, 1, 102 FROM Inscricoes WHERE IDInscricao = 1;

-- Candidato 901 (conta 901), sem carta, para as provas das inscrições.
INSERT IGNORE INTO Entidades (IDEntidade, NomeEntidade, NContribuinte, IDDI, NDocDI, DtValidadeDI, DtNascimento, Sexo,
    IDPaisNacionalidade, IDServicoNucleo, MoradaP, LocalidadeP, IDCodigoPostalP, IDPaisMoradaP, IDDA, Email, IdEmpresa)
VALUES (901, 'Rui Candidato Exames', '245678901', 2, '14725836', '2030-06-30', '1990-02-20', 'M', 1, 1,
    'Rua Augusta, 20', 'Lisboa', 1, 1, 110605, 'rui.exames@localhost', 1);
INSERT IGNORE INTO EntidadesTipoRelacao (IDEntidade, IDTiposEntidade) VALUES (901, 1);
INSERT IGNORE INTO AdminAccount (IDAccount, Account, Description, Password, IsGroup, Email, Desactivado, IDEmpresaDefault, IDFilialDefault, DataPassword)
VALUES (901, 'rui.exames@localhost', 'Rui Candidato Exames', '', 0, 'rui.exames@localhost', 0, 1, 1, NOW());
INSERT IGNORE INTO AdminAccountGroup (IDAccount, IDGroup) VALUES (901, 17);
INSERT IGNORE INTO AccountEntidade (IDAccount, IDEntidade) VALUES (901, 901);
INSERT IGNORE INTO Helper (HelperName, HelperHTML) VALUES
    ('Nova Inscrição', '<h3>Nova inscrição</h3><p>Escolha o distrito e o exame, anexe o documento de identificação, o registo criminal e o atestado médico (com as suas datas) e carregue em <b>Guardar Inscrição</b>.</p><p>Uma inscrição por validar pode ser cancelada neste ecrã.</p>'),
    ('Pagamentos Pendentes', '<h3>Pagamentos pendentes</h3><p>Lista as referências Multibanco das suas inscrições por pagar, com o valor e a data limite.</p>');

-- ---------------------------------------------------------------------------------------------
-- Fases, épocas, chamadas, júris, regras de permissão e resultados
-- ---------------------------------------------------------------------------------------------
-- Épocas, chamadas e fases são as listas DropDowns 13, 14 e 8.
-- Fases (planos nacionais de exames): período de inscrições de um ano, época e chamada; IDFase conta as
-- fases de cada ano/época/chamada. Status (FasesCustomFactory.StatusPlanosFasesExames): 0 planeado,
-- 1 em curso, 2 concluído.
CREATE TABLE IF NOT EXISTS PlanosNacionaisExames (
    IDPlanoNacionalExames INT NOT NULL AUTO_INCREMENT,
    Ano INT NOT NULL,
    IDEpoca INT NOT NULL,
    IDChamada INT NOT NULL,
    IDFase INT NOT NULL DEFAULT 1,
    DataInicio DATETIME NOT NULL,
    DataFim DATETIME NULL,
    Status INT NOT NULL DEFAULT 0,
    IDUser BIGINT NULL,
    DataRegisto DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    IDUserAlteracao BIGINT NULL,
    DataAlteracao DATETIME NULL,
    PRIMARY KEY (IDPlanoNacionalExames),
    KEY IX_PlanosNacionaisExames_Fase (Ano, IDEpoca, IDChamada, IDFase)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Júri de cada sessão (plano de exame).
CREATE TABLE IF NOT EXISTS PlanosExamesInscricoesJuri (
    IDPlanoExameJuri INT NOT NULL AUTO_INCREMENT,
    IDPlanoExame INT NOT NULL,
    NomeJuri VARCHAR(100) NOT NULL,
    IDEntidadeRepresentante INT NULL,
    EntidadeRepresentante VARCHAR(100) NULL,
    Presente TINYINT(1) NOT NULL DEFAULT 0,
    Presidente TINYINT(1) NOT NULL DEFAULT 0,
    IDUser BIGINT NULL,
    LastUpdate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDPlanoExameJuri),
    KEY IX_PlanosExamesInscricoesJuri_Plano (IDPlanoExame)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Regras de permissão de inscrição num exame (época, prova, chamada, tipo de exame): carta válida,
-- teórica/prática aprovada e saber ler; os tipos de exame (TipoLista 'E') e de prova ('P') a que as
-- aprovações se referem vêm das listas XML de RegrasFactory.SetConfigExamePermissao.
CREATE TABLE IF NOT EXISTS ConfigExamePermissao (
    IDConfiguracao INT NOT NULL AUTO_INCREMENT,
    IDEpoca INT NOT NULL,
    IDTipoProva INT NOT NULL,
    IDChamada INT NOT NULL,
    IDTipoExame INT NOT NULL,
    CartaValida TINYINT(1) NOT NULL DEFAULT 0,
    TeoricaAprovado TINYINT(1) NOT NULL DEFAULT 0,
    PraticaAprovado TINYINT(1) NOT NULL DEFAULT 0,
    SabeLer TINYINT(1) NOT NULL DEFAULT 0,
    IDUser BIGINT NULL,
    DataRegisto DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDConfiguracao),
    UNIQUE KEY UK_ConfigExamePermissao (IDEpoca, IDTipoProva, IDChamada, IDTipoExame)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS ConfigExamePermissaoTipos (
    IDConfiguracao INT NOT NULL,
    TipoLista CHAR(1) NOT NULL,
    IDTipo INT NOT NULL,
    PRIMARY KEY (IDConfiguracao, TipoLista, IDTipo),
    CONSTRAINT FK_ConfigExamePermissaoTipos FOREIGN KEY (IDConfiguracao) REFERENCES ConfigExamePermissao (IDConfiguracao) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Número da sessão dentro do ano/época/chamada/exame/prova/distrito.
ALTER TABLE PlanoExame ADD COLUMN IF NOT EXISTS NumeroSessao INT NULL;

-- Resultados de cada candidato numa sessão: ResultadoTeorico/ResultadoPratico 'A' aprovado, 'R' reprovado;
-- ResultadoConfirmado quando a sessão é confirmada (IDStatus passa a 2 aprovado, 3 reprovado ou 4 faltou).
ALTER TABLE InscricoesItems ADD COLUMN IF NOT EXISTS RespostasCertas INT NULL,
    ADD COLUMN IF NOT EXISTS RespostasErradas INT NULL,
    ADD COLUMN IF NOT EXISTS Falta TINYINT(1) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS ResultadoTeorico CHAR(1) NULL,
    ADD COLUMN IF NOT EXISTS ResultadoPratico CHAR(1) NULL,
    ADD COLUMN IF NOT EXISTS ObservacoesResultado VARCHAR(1000) NULL,
    ADD COLUMN IF NOT EXISTS DataResultado DATETIME NULL,
    ADD COLUMN IF NOT EXISTS ResultadoConfirmado TINYINT(1) NOT NULL DEFAULT 0,
    ADD COLUMN IF NOT EXISTS IDUserConfirmacao BIGINT NULL,
    ADD COLUMN IF NOT EXISTS DataConfirmacao DATETIME NULL;

-- Fases: a do ano corrente (1ª chamada, em curso: as sessões semeadas), a 2ª chamada planeada e uma
-- fase concluída do ano anterior. Datas relativas ao primeiro carregamento.
INSERT IGNORE INTO PlanosNacionaisExames (IDPlanoNacionalExames, Ano, IDEpoca, IDChamada, IDFase, DataInicio, DataFim, Status) VALUES
    (1, YEAR(CURDATE()), 1, 1, 1, CURDATE() - INTERVAL 10 DAY, CURDATE() + INTERVAL 30 DAY, 1),
    (2, YEAR(CURDATE()), 1, 2, 1, CURDATE() + INTERVAL 60 DAY, CURDATE() + INTERVAL 90 DAY, 0),
    (3, YEAR(CURDATE()) - 1, 1, 1, 1, CURDATE() - INTERVAL 400 DAY, CURDATE() - INTERVAL 340 DAY, 2);
UPDATE PlanoExame pe
JOIN PlanosNacionaisExames f ON f.Ano = pe.Ano AND f.IDEpoca = pe.IDEpoca AND f.IDChamada = pe.IDChamada AND f.Status = 1
SET pe.IDPlanoNacionalExames = f.IDPlanoNacionalExames
WHERE pe.IDPlanoNacionalExames IS NULL;
UPDATE PlanoExame pe
JOIN (SELECT IDPlanoExame, ROW_NUMBER() OVER (PARTITION BY Ano, IDEpoca, IDChamada, IDTipoExame, IDTipoProva, IDDistrito
                                             ORDER BY DataHoraExame, IDPlanoExame) AS n FROM PlanoExame) s ON s.IDPlanoExame = pe.IDPlanoExame
SET pe.NumeroSessao = s.n
WHERE pe.NumeroSessao IS NULL;

INSERT IGNORE INTO PlanosExamesInscricoesJuri (IDPlanoExameJuri, IDPlanoExame, NomeJuri, IDEntidadeRepresentante, EntidadeRepresentante, Presente, Presidente) VALUES
    (1, 1, 'Rui Manuel Costa', 1, 'ICNF - Instituto da Conservação da Natureza e das Florestas', 1, 1),
    (2, 1, 'Paula Cristina Lopes', 2, 'GNR - Guarda Nacional Republicana', 1, 0),
    (3, 13, 'Jorge Almeida Pinto', 1, 'ICNF - Instituto da Conservação da Natureza e das Florestas', 0, 1);

INSERT IGNORE INTO ConfigExamePermissao (IDConfiguracao, IDEpoca, IDTipoProva, IDChamada, IDTipoExame, CartaValida, TeoricaAprovado, PraticaAprovado, SabeLer) VALUES
    (1, 1, 2, 1, 1, 0, 1, 0, 0), (2, 1, 1, 2, 1, 0, 0, 0, 1);
INSERT IGNORE INTO ConfigExamePermissaoTipos (IDConfiguracao, TipoLista, IDTipo) VALUES
    (1, 'E', 1), (1, 'E', 11), (1, 'P', 1), (2, 'E', 1), (2, 'P', 1);

-- Resultados: uma sessão em Lisboa da fase concluída do ano anterior, com o Manuel (101) aprovado e a
-- Ana (102) reprovada, confirmados (inscrições n.º 900001 e 900002 desse ano).
INSERT INTO PlanoExame (IDPlanoNacionalExames, Ano, IDEpoca, IDChamada, IDTipoExame, IDTipoProva, IDDistrito, NumeroSessao, LocalExame,
    MoradaExame, DataHoraExame, DataInscricaoInicio, DataInscricaoFim, Vagas, Valor, Status)
SELECT 3, f.Ano, 1, 1, 11, 1, 11, 1, 'Lisboa', 'Av. da República, 16', DATE(f.DataFim) + INTERVAL 20 DAY + INTERVAL 10 HOUR,
       DATE(f.DataInicio), DATE(f.DataFim), 20, 40.00, 3
FROM PlanosNacionaisExames f WHERE f.IDPlanoNacionalExames = 3 AND NOT EXISTS (SELECT 1 FROM PlanoExame WHERE IDPlanoNacionalExames = 3);
INSERT INTO Inscricoes (RefInscricaoNum, IDApplication, IDEntidadeUtente, IDEntidadeRecepcao, Ano, IDEpoca, DataInscricao, DataRecepcao,
    SabeLer, IDDistrito, IDStatus, IDUser)
SELECT CONCAT(pe.Ano, '/90000', e.n), 1, e.id, 1, pe.Ano, 1, pe.DataInscricaoInicio, pe.DataInscricaoInicio, 1, 11, 3, e.id
FROM PlanoExame pe JOIN (SELECT 1 n, 101 id UNION ALL SELECT 2, 102) e
WHERE pe.IDPlanoExame = (SELECT MIN(IDPlanoExame) FROM PlanoExame WHERE IDPlanoNacionalExames = 3)
  AND NOT EXISTS (SELECT 1 FROM Inscricoes WHERE RefInscricaoNum = CONCAT(pe.Ano, '/90000', e.n));
INSERT INTO InscricoesItems (IDInscricao, IDPlanoExame, IDProduto, Valor, IDStatus, NumeroConvocatoria, IDUser, RespostasCertas,
    RespostasErradas, ResultadoTeorico, DataResultado, ResultadoConfirmado, DataConfirmacao)
SELECT i.IDInscricao, pe.IDPlanoExame, 1, 40.00, IF(i.IDEntidadeUtente = 101, 2, 3), i.IDEntidadeUtente - 100, i.IDEntidadeUtente,
       IF(i.IDEntidadeUtente = 101, 27, 14), IF(i.IDEntidadeUtente = 101, 3, 16), IF(i.IDEntidadeUtente = 101, 'A', 'R'),
       pe.DataHoraExame, 1, pe.DataHoraExame
FROM PlanoExame pe JOIN Inscricoes i ON i.RefInscricaoNum IN (CONCAT(pe.Ano, '/900001'), CONCAT(pe.Ano, '/900002'))
WHERE pe.IDPlanoExame = (SELECT MIN(IDPlanoExame) FROM PlanoExame WHERE IDPlanoNacionalExames = 3)
  AND NOT EXISTS (SELECT 1 FROM InscricoesItems x WHERE x.IDInscricao = i.IDInscricao);

-- ---------------------------------------------------------------------------------------------
-- Requerimentos, documentos, motivos, cartas de caçador e caixa de saída de mails
-- ---------------------------------------------------------------------------------------------
-- Motivos de requerimento (DropDowns 24): IDProduto é o produto da taxa (TaxasLicenca); Condicao diz a
-- quem o motivo é oferecido: 'SEMCARTA' (sem carta válida), 'COMCARTA' (com carta), 'RENOVACAO' (carta
-- nos últimos 12 meses de validade ou caducada há menos de 5 anos).
CREATE TABLE IF NOT EXISTS TiposRequerimento (
    IDTipoRequerimento INT NOT NULL,
    Descricao VARCHAR(200) NOT NULL,
    IDProduto INT NOT NULL,
    Condicao VARCHAR(20) NOT NULL,
    RegistaNovaCarta TINYINT(1) NOT NULL DEFAULT 0,
    AuxFilter CHAR(1) NULL,
    Activo TINYINT(1) NOT NULL DEFAULT 1,
    PRIMARY KEY (IDTipoRequerimento)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Justificações mostradas para cada motivo (sph_SELECT_MotivosRequerimentoEntidade, tabela 1).
CREATE TABLE IF NOT EXISTS TiposRequerimentoJustificacoes (
    IDTipoRequerimento INT NOT NULL,
    Ordem INT NOT NULL,
    Justificacao VARCHAR(500) NOT NULL,
    PRIMARY KEY (IDTipoRequerimento, Ordem)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Taxas dos produtos dos requerimentos (16 = cartão). SubMotivo '' vale para qualquer sub-motivo; um
-- sub-motivo da 2ª via ('Extravio', 'Outros') ou da renovação ('S', 'N') tem a sua própria taxa.
CREATE TABLE IF NOT EXISTS TaxasLicenca (
    IDProduto INT NOT NULL,
    SubMotivo VARCHAR(20) NOT NULL DEFAULT '',
    DataInicio DATE NOT NULL,
    DataFim DATE NULL,
    Descricao VARCHAR(200) NOT NULL,
    Valor DECIMAL(10,2) NOT NULL,
    PRIMARY KEY (IDProduto, SubMotivo, DataInicio)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Tipos de documento de um requerimento (DropDowns 32); PedeData: pede a data de emissão.
CREATE TABLE IF NOT EXISTS TiposDocumentoRequerimento (
    IDTipoDocumento INT NOT NULL,
    Nome VARCHAR(200) NOT NULL,
    PedeData TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (IDTipoDocumento)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Documentos pedidos por motivo (e sub-motivo; '' = todos), obrigatórios ou facultativos.
CREATE TABLE IF NOT EXISTS TiposRequerimentoDocumentos (
    IDTipoRequerimento INT NOT NULL,
    IDTipoDocumento INT NOT NULL,
    SubMotivo VARCHAR(20) NOT NULL DEFAULT '',
    Obrigatorio TINYINT(1) NOT NULL,
    PRIMARY KEY (IDTipoRequerimento, IDTipoDocumento, SubMotivo)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Requerimentos. IDStatus: situação (DropDowns 26: 1 Pendente, 2 Em análise, 3 Deferido, 4 Indeferido);
-- IDPasso: passo (DropDowns 72). XmlChangeEntidade guarda a alteração de dados da entidade pedida.
CREATE TABLE IF NOT EXISTS Requerimentos (
    IDRequerimento BIGINT NOT NULL AUTO_INCREMENT,
    NumRequerimento VARCHAR(20) NULL,
    IDApplication INT NULL,
    IDEntidade BIGINT NOT NULL,
    IDTipoRequerimento INT NOT NULL,
    IDProduto INT NULL,
    ValorTaxa DECIMAL(10,2) NOT NULL DEFAULT 0,
    ValorCartao DECIMAL(10,2) NOT NULL DEFAULT 0,
    ValorLiquidar DECIMAL(10,2) NOT NULL DEFAULT 0,
    ValorTaxaCamara DECIMAL(10,2) NOT NULL DEFAULT 0,
    ValorCartaoCamara DECIMAL(10,2) NOT NULL DEFAULT 0,
    IdMetodoPagamento INT NULL,
    Liquidado TINYINT(1) NOT NULL DEFAULT 0,
    PagamentoJaContabilizado TINYINT(1) NOT NULL DEFAULT 0,
    IdFilialCamara VARCHAR(20) NULL,
    DataPedido DATETIME NOT NULL,
    Observacoes TEXT NULL,
    TemEntregarCarta TINYINT(1) NOT NULL DEFAULT 0,
    EntregouCarta TINYINT(1) NOT NULL DEFAULT 0,
    Status TINYINT(1) NOT NULL DEFAULT 0,
    IDStatus INT NOT NULL DEFAULT 1,
    IDPasso INT NOT NULL DEFAULT 1,
    Incompleto TINYINT(1) NOT NULL DEFAULT 0,
    DocMedico TINYINT(1) NOT NULL DEFAULT 0,
    RegistoCriminal TINYINT(1) NOT NULL DEFAULT 0,
    Fotos TINYINT(1) NOT NULL DEFAULT 0,
    DocIdentificacao TINYINT(1) NOT NULL DEFAULT 0,
    AutorizacaoTutor TINYINT(1) NOT NULL DEFAULT 0,
    XmlChangeEntidade LONGTEXT NULL,
    XMLEspecificacoes TEXT NULL,
    XMLDocsGesDoc TEXT NULL,
    IDRequerimentoOrigem BIGINT NULL,
    IDAccount BIGINT NULL,
    DataRegisto DATETIME NOT NULL,
    DataAlteracao DATETIME NULL,
    PRIMARY KEY (IDRequerimento),
    KEY IX_Requerimentos_Entidade (IDEntidade),
    KEY IX_Requerimentos_Num (NumRequerimento)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Documentos entregues com um requerimento. Versao sobe a cada substituição do ficheiro; Validado:
-- NULL por apreciar, 1 aceite, 0 recusado.
CREATE TABLE IF NOT EXISTS RequerimentoDocumentos (
    IDDocumento BIGINT NOT NULL AUTO_INCREMENT,
    IDRequerimento BIGINT NOT NULL,
    IDTipoDocumento INT NOT NULL,
    Nome VARCHAR(200) NULL,
    Ficheiro LONGBLOB NULL,
    NBytes BIGINT NOT NULL DEFAULT 0,
    Obrigatorio TINYINT(1) NOT NULL DEFAULT 0,
    DataEmissao DATE NULL,
    FileExtension VARCHAR(20) NULL,
    Validado TINYINT(1) NULL,
    Versao INT NOT NULL DEFAULT 1,
    IDAccount BIGINT NULL,
    DataRegisto DATETIME NOT NULL,
    PRIMARY KEY (IDDocumento),
    KEY IX_RequerimentoDocumentos_Req (IDRequerimento),
    CONSTRAINT FK_RequerimentoDocumentos_Req FOREIGN KEY (IDRequerimento) REFERENCES Requerimentos (IDRequerimento) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Histórico de cada requerimento (situação e passo).
CREATE TABLE IF NOT EXISTS RequerimentoHistorico (
    IDHistorico BIGINT NOT NULL AUTO_INCREMENT,
    IDRequerimento BIGINT NOT NULL,
    Data DATETIME NOT NULL,
    IDStatus INT NOT NULL,
    IDPasso INT NOT NULL,
    Descricao VARCHAR(500) NULL,
    IDAccount BIGINT NULL,
    PRIMARY KEY (IDHistorico),
    KEY IX_RequerimentoHistorico_Req (IDRequerimento),
    CONSTRAINT FK_RequerimentoHistorico_Req FOREIGN KEY (IDRequerimento) REFERENCES Requerimentos (IDRequerimento) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Referências Multibanco de pagamento de um requerimento (IDEstado: 1 Emitida, 2 Paga, 3 Anulada).
CREATE TABLE IF NOT EXISTS RequerimentoReferenciasMB (
    IDReferencia BIGINT NOT NULL AUTO_INCREMENT,
    IDRequerimento BIGINT NOT NULL,
    EntidadeMB VARCHAR(10) NOT NULL,
    Referencia VARCHAR(15) NOT NULL,
    Valor DECIMAL(10,2) NOT NULL,
    IDEstado INT NOT NULL DEFAULT 1,
    DataEmissao DATETIME NOT NULL,
    DataEstado DATETIME NULL,
    Email VARCHAR(200) NULL,
    PRIMARY KEY (IDReferencia),
    KEY IX_RequerimentoReferenciasMB_Req (IDRequerimento),
    CONSTRAINT FK_RequerimentoReferenciasMB_Req FOREIGN KEY (IDRequerimento) REFERENCES Requerimentos (IDRequerimento) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Estados da carta de caçador (DropDowns 25).
CREATE TABLE IF NOT EXISTS EstadosCarta (
    IDStatus INT NOT NULL,
    Descricao VARCHAR(100) NOT NULL,
    DescricaoAbreviada VARCHAR(30) NOT NULL,
    PRIMARY KEY (IDStatus)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Cartas de caçador. IDStatus é o estado principal; os estados em vigor estão em CartaCacadorEstados.
CREATE TABLE IF NOT EXISTS CartasCacador (
    IDCartaCacador BIGINT NOT NULL AUTO_INCREMENT,
    IDEntidade BIGINT NOT NULL,
    NCarta VARCHAR(20) NULL,
    NVia INT NOT NULL DEFAULT 1,
    CodDistrito SMALLINT NULL,
    DataSituacao DATETIME NULL,
    DataValidade DATE NULL,
    IDStatus INT NOT NULL DEFAULT 1,
    DataEmissao DATETIME NULL,
    IDRequerimento BIGINT NULL,
    PorEquivalencia TINYINT(1) NOT NULL DEFAULT 0,
    Emitida TINYINT(1) NOT NULL DEFAULT 0,
    Entregue TINYINT(1) NOT NULL DEFAULT 0,
    DataInibicao DATE NULL,
    Observacoes TEXT NULL,
    PRIMARY KEY (IDCartaCacador),
    KEY IX_CartasCacador_Entidade (IDEntidade),
    KEY IX_CartasCacador_NCarta (NCarta)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Estados de cada carta: Activo = 1 os em vigor; os outros ficam como histórico.
CREATE TABLE IF NOT EXISTS CartaCacadorEstados (
    IDCartaCacadorEstado BIGINT NOT NULL AUTO_INCREMENT,
    IDCartaCacador BIGINT NOT NULL,
    IDStatus INT NOT NULL,
    DataInicio DATETIME NOT NULL,
    DataFim DATETIME NULL,
    DataInibicao DATE NULL,
    Observacoes TEXT NULL,
    Activo TINYINT(1) NOT NULL DEFAULT 1,
    IDAccount BIGINT NULL,
    PRIMARY KEY (IDCartaCacadorEstado),
    KEY IX_CartaCacadorEstados_Carta (IDCartaCacador),
    CONSTRAINT FK_CartaCacadorEstados_Carta FOREIGN KEY (IDCartaCacador) REFERENCES CartasCacador (IDCartaCacador) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Classes (especificações) averbadas numa carta (as do DropDowns 2).
CREATE TABLE IF NOT EXISTS EspecificacoesCarta (
    IDEspecificacao INT NOT NULL,
    Descricao VARCHAR(100) NOT NULL,
    PRIMARY KEY (IDEspecificacao)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS CartaCacadorEspecificacoes (
    IDCartaCacador BIGINT NOT NULL,
    IDEspecificacao INT NOT NULL,
    DataAverbamento DATE NOT NULL,
    PRIMARY KEY (IDCartaCacador, IDEspecificacao),
    CONSTRAINT FK_CartaCacadorEspecificacoes_Carta FOREIGN KEY (IDCartaCacador) REFERENCES CartasCacador (IDCartaCacador) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Impressões (emissões) das cartas.
CREATE TABLE IF NOT EXISTS CartaCacadorImpressoes (
    IDImpressao BIGINT NOT NULL AUTO_INCREMENT,
    IDCartaCacador BIGINT NOT NULL,
    NCarta VARCHAR(20) NULL,
    NVia INT NOT NULL,
    DataImpressao DATETIME NOT NULL,
    IDAccount BIGINT NULL,
    PRIMARY KEY (IDImpressao),
    KEY IX_CartaCacadorImpressoes_Carta (IDCartaCacador),
    CONSTRAINT FK_CartaCacadorImpressoes_Carta FOREIGN KEY (IDCartaCacador) REFERENCES CartasCacador (IDCartaCacador) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Numeração das cartas por distrito: NumeracaoCarta é o último número atribuído no distrito.
CREATE TABLE IF NOT EXISTS CartaNumeracaoDistrito (
    CodDistrito SMALLINT NOT NULL,
    Distrito VARCHAR(100) NOT NULL,
    Prefixo VARCHAR(5) NOT NULL,
    NumeracaoCarta INT NOT NULL DEFAULT 0,
    PRIMARY KEY (CodDistrito)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Ofícios impressos (GEC_SendOficio).
CREATE TABLE IF NOT EXISTS Oficios (
    IDOficio INT NOT NULL AUTO_INCREMENT,
    NomeEntidade VARCHAR(200) NULL,
    Morada VARCHAR(300) NULL,
    CodigoPostal VARCHAR(50) NULL,
    SuaRef VARCHAR(100) NULL,
    SuaData VARCHAR(50) NULL,
    NossaRef VARCHAR(100) NULL,
    NossaData VARCHAR(50) NULL,
    Assunto VARCHAR(300) NULL,
    Texto TEXT NULL,
    Observacoes TEXT NULL,
    DataRegisto DATETIME NOT NULL,
    PRIMARY KEY (IDOficio)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Caixa de saída dos mails que os procedimentos enviariam (sph_SendEmail_*, spt_SendEmail*).
CREATE TABLE IF NOT EXISTS EmailsOutbox (
    IDEmail BIGINT NOT NULL AUTO_INCREMENT,
    Origem VARCHAR(100) NOT NULL,
    Destinatario VARCHAR(200) NULL,
    Assunto VARCHAR(300) NOT NULL,
    Corpo TEXT NOT NULL,
    IDRequerimento BIGINT NULL,
    DataCriacao DATETIME NOT NULL,
    Enviado TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (IDEmail),
    KEY IX_EmailsOutbox_Req (IDRequerimento)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

INSERT IGNORE INTO TiposRequerimento (IDTipoRequerimento, Descricao, IDProduto, Condicao, RegistaNovaCarta, AuxFilter) VALUES
    (1, 'Emissão de carta de caçador', 3, 'SEMCARTA', 1, 'E'),
    (2, '2ª via da carta de caçador', 4, 'COMCARTA', 0, 'V'),
    (3, 'Renovação da carta de caçador', 5, 'RENOVACAO', 0, 'R'),
    (4, 'Averbamento de nova classe', 6, 'COMCARTA', 0, 'A'),
    (5, 'Emissão de carta por equivalência (título estrangeiro)', 7, 'SEMCARTA', 1, 'Q');
INSERT IGNORE INTO DropDowns (TipoDados, ID, Texto, IDPai) VALUES
    (24, 5, 'Emissão de carta por equivalência (título estrangeiro)', NULL),
    (32, 5, 'Carta de caçador actual', NULL), (32, 6, 'Participação de extravio ou roubo', NULL),
    (32, 7, 'Certificado de aprovação em exame', NULL), (32, 8, 'Título de caça estrangeiro', NULL);

INSERT IGNORE INTO TiposRequerimentoJustificacoes (IDTipoRequerimento, Ordem, Justificacao) VALUES
    (1, 1, 'Primeira carta, depois de aprovado no exame.'),
    (1, 2, 'Carta caducada há mais de 5 anos (novo exame).'),
    (2, 1, 'Extravio ou roubo da carta (com participação).'),
    (2, 2, 'Carta danificada ou com dados desactualizados.'),
    (3, 1, 'Carta nos últimos 12 meses da validade.'),
    (3, 2, 'Carta caducada há menos de 5 anos.'),
    (4, 1, 'Aprovação no exame de uma nova classe.'),
    (5, 1, 'Título de caça válido emitido noutro país.');

INSERT IGNORE INTO TaxasLicenca (IDProduto, SubMotivo, DataInicio, DataFim, Descricao, Valor) VALUES
    (3, '', '2000-01-01', NULL, 'Emissão de carta de caçador', 30.00),
    (4, '', '2000-01-01', NULL, '2ª via de carta de caçador', 20.00),
    (4, 'Extravio', '2000-01-01', NULL, '2ª via por extravio ou roubo', 25.00),
    (4, 'Outros', '2000-01-01', NULL, '2ª via com entrega da carta', 15.00),
    (5, '', '2000-01-01', NULL, 'Renovação de carta de caçador', 20.00),
    (5, 'N', '2000-01-01', NULL, 'Renovação sem entrega da carta', 25.00),
    (6, '', '2000-01-01', NULL, 'Averbamento de nova classe', 10.00),
    (7, '', '2000-01-01', NULL, 'Emissão de carta por equivalência', 40.00),
    (16, '', '2000-01-01', NULL, 'Cartão da carta de caçador', 5.00),
    (16, 'Extravio', '2000-01-01', NULL, 'Cartão da 2ª via por extravio', 7.50);

INSERT IGNORE INTO TiposDocumentoRequerimento (IDTipoDocumento, Nome, PedeData) VALUES
    (1, 'Documento de identificação', 0), (2, 'Atestado médico', 1), (3, 'Certificado de registo criminal', 1),
    (4, 'Fotografia', 0), (5, 'Carta de caçador actual', 0), (6, 'Participação de extravio ou roubo', 1),
    (7, 'Certificado de aprovação em exame', 1), (8, 'Título de caça estrangeiro', 1);

INSERT IGNORE INTO TiposRequerimentoDocumentos (IDTipoRequerimento, IDTipoDocumento, SubMotivo, Obrigatorio) VALUES
    (1, 1, '', 1), (1, 2, '', 1), (1, 7, '', 1), (1, 4, '', 0), (1, 3, '', 0),
    (2, 1, '', 1), (2, 6, 'Extravio', 1), (2, 5, 'Outros', 1), (2, 4, '', 0),
    (3, 1, '', 1), (3, 2, '', 1), (3, 5, 'S', 1), (3, 4, '', 0),
    (4, 1, '', 1), (4, 7, '', 1), (4, 4, '', 0),
    (5, 1, '', 1), (5, 8, '', 1), (5, 2, '', 1), (5, 4, '', 0);

INSERT IGNORE INTO EstadosCarta (IDStatus, Descricao, DescricaoAbreviada) VALUES
    (1, 'Válida', 'Válida'), (2, 'Caducada', 'Caducada'), (3, 'Suspensa', 'Suspensa'),
    (4, 'Cassada', 'Cassada'), (5, 'Apreendida', 'Apreendida'), (6, 'Anulada (DNC)', 'Anulada (DNC)'),
    (7, 'Caducada por doença', 'Caducada por doença');
INSERT IGNORE INTO DropDowns (TipoDados, ID, Texto, IDPai) VALUES (25, 5, 'Apreendida', NULL), (25, 6, 'Anulada (DNC)', NULL),
    (25, 7, 'Caducada por doença', NULL);

INSERT IGNORE INTO EspecificacoesCarta (IDEspecificacao, Descricao) VALUES
    (1, 'Armas de fogo'), (2, 'Arco e besta'), (3, 'Aves de presa');

INSERT IGNORE INTO CartaNumeracaoDistrito (CodDistrito, Distrito, Prefixo, NumeracaoCarta) VALUES
    (1, 'Aveiro', 'AV', 1200), (8, 'Faro', 'FA', 830), (11, 'Lisboa', 'LX', 5400), (13, 'Porto', 'PT', 4100);
-- Manuel (101) tem uma carta válida, nos últimos 12 meses da validade; Ana (102) não tem carta.
INSERT IGNORE INTO CartasCacador (IDCartaCacador, IDEntidade, NCarta, NVia, CodDistrito, DataSituacao, DataValidade, IDStatus, DataEmissao, Emitida)
VALUES (1, 101, '1105400', 1, 11, '2016-06-01', DATE_ADD(CURDATE(), INTERVAL 8 MONTH), 1, '2016-06-01', 1);
INSERT IGNORE INTO CartaCacadorEstados (IDCartaCacadorEstado, IDCartaCacador, IDStatus, DataInicio, Activo) VALUES (1, 1, 1, '2016-06-01', 1);
INSERT IGNORE INTO CartaCacadorEspecificacoes (IDCartaCacador, IDEspecificacao, DataAverbamento) VALUES (1, 1, '2016-06-01');
INSERT IGNORE INTO CartaCacadorImpressoes (IDImpressao, IDCartaCacador, NCarta, NVia, DataImpressao) VALUES (1, 1, '1105400', 1, '2016-06-02');

INSERT IGNORE INTO Helper (HelperName, HelperHTML) VALUES
    ('Novo Requerimento', '<h3>Novo requerimento</h3><p>Escolha o motivo (e, na 2ª via ou na renovação, o sub-motivo), confira os dados e os valores, anexe os documentos obrigatórios (com a data de emissão quando é pedida), descreva o motivo nas observações e carregue em <b>Finalizar</b>.</p><p>Receberá um e-mail com a confirmação.</p>'),
    ('Impressão do Requerimento', '<h3>Impressão do requerimento</h3><p>Abre o requerimento em PDF para imprimir.</p>');

-- ---------------------------------------------------------------------------------------------
-- Workflow: processos, passos, transições, acções, condições, pedidos e tickets
-- ---------------------------------------------------------------------------------------------
-- Processos (KeyProcesso: chave de GetIDProcesso / HD_SelectIDProcessoFromKey).
CREATE TABLE IF NOT EXISTS WFProcesso (
    IDProcesso INT NOT NULL AUTO_INCREMENT,
    Descricao VARCHAR(200) NOT NULL,
    KeyProcesso VARCHAR(100) NULL,
    Activo TINYINT(1) NOT NULL DEFAULT 1,
    IDAccount BIGINT NULL,
    DataAlteracao DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDProcesso),
    UNIQUE KEY UK_WFProcesso_Descricao (Descricao),
    UNIQUE KEY UK_WFProcesso_Key (KeyProcesso)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Passos (Url/UrlParams: ecrã do passo; Ctrl: controlo mostrado no histórico do pedido).
CREATE TABLE IF NOT EXISTS WFPasso (
    IDPasso INT NOT NULL AUTO_INCREMENT,
    IDProcesso INT NOT NULL,
    Descricao VARCHAR(200) NOT NULL,
    Pergunta VARCHAR(500) NULL,
    Inicial TINYINT(1) NOT NULL DEFAULT 0,
    Final TINYINT(1) NOT NULL DEFAULT 0,
    Activo TINYINT(1) NOT NULL DEFAULT 1,
    Url VARCHAR(300) NULL,
    UrlParams VARCHAR(300) NULL,
    Ctrl VARCHAR(300) NULL,
    PRIMARY KEY (IDPasso),
    UNIQUE KEY UK_WFPasso_Descricao (IDProcesso, Descricao),
    CONSTRAINT FK_WFPasso_Processo FOREIGN KEY (IDProcesso) REFERENCES WFProcesso (IDProcesso) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Timeout de um passo: passados TimeoutMins minutos o pedido segue para IDPassoTimeout.
CREATE TABLE IF NOT EXISTS WFPassoTimeout (
    IDPasso INT NOT NULL,
    TimeoutMins BIGINT NOT NULL,
    IDPassoTimeout INT NOT NULL,
    PRIMARY KEY (IDPasso),
    CONSTRAINT FK_WFPassoTimeout_Passo FOREIGN KEY (IDPasso) REFERENCES WFPasso (IDPasso) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Transições (Resposta: texto da resposta à pergunta do passo; IDCondicao: primeira condição).
CREATE TABLE IF NOT EXISTS WFTransicao (
    IDPassoDe INT NOT NULL,
    IDPassoPara INT NOT NULL,
    Resposta VARCHAR(200) NULL,
    Activo TINYINT(1) NOT NULL DEFAULT 1,
    IDCondicao INT NULL,
    PRIMARY KEY (IDPassoDe, IDPassoPara),
    CONSTRAINT FK_WFTransicao_De FOREIGN KEY (IDPassoDe) REFERENCES WFPasso (IDPasso) ON DELETE CASCADE,
    CONSTRAINT FK_WFTransicao_Para FOREIGN KEY (IDPassoPara) REFERENCES WFPasso (IDPasso) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Catálogo de acções (Utilizador = 1: SPName é um método de WFAccoes.Accoes, corrido pelo código).
CREATE TABLE IF NOT EXISTS WFAccao (
    IDAccao INT NOT NULL AUTO_INCREMENT,
    Descricao VARCHAR(200) NOT NULL,
    SPName VARCHAR(200) NULL,
    Comentarios VARCHAR(500) NULL,
    Utilizador TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (IDAccao),
    UNIQUE KEY UK_WFAccao_Descricao (Descricao)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS WFAccaoTransicao (
    IDPassoDe INT NOT NULL,
    IDPassoPara INT NOT NULL,
    IDAccao INT NOT NULL,
    PRIMARY KEY (IDPassoDe, IDPassoPara, IDAccao),
    CONSTRAINT FK_WFAccaoTransicao_Transicao FOREIGN KEY (IDPassoDe, IDPassoPara) REFERENCES WFTransicao (IDPassoDe, IDPassoPara) ON DELETE CASCADE,
    CONSTRAINT FK_WFAccaoTransicao_Accao FOREIGN KEY (IDAccao) REFERENCES WFAccao (IDAccao)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Condições; uma subcondição tem IDParent (um só nível).
CREATE TABLE IF NOT EXISTS WFCondicao (
    IDCondicao INT NOT NULL AUTO_INCREMENT,
    Descricao VARCHAR(200) NOT NULL,
    SPName VARCHAR(200) NULL,
    Ctrl VARCHAR(300) NULL,
    Comentarios VARCHAR(500) NULL,
    Activa TINYINT(1) NOT NULL DEFAULT 1,
    IDParent INT NULL,
    PRIMARY KEY (IDCondicao),
    KEY IX_WFCondicao_Parent (IDParent)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Encaminhamento das condições de uma transição (passo de origem + resposta): conforme o
-- resultado (Sucesso) da condição segue-se IDCondicaoNext e/ou o passo IDPassoPara.
CREATE TABLE IF NOT EXISTS WFCondicaoTransicao (
    IDRota INT NOT NULL AUTO_INCREMENT,
    IDPassoDe INT NOT NULL,
    Resposta VARCHAR(200) NULL,
    IDCondicao INT NOT NULL,
    Sucesso TINYINT(1) NOT NULL DEFAULT 1,
    IDCondicaoNext INT NULL,
    IDPassoPara INT NULL,
    PRIMARY KEY (IDRota),
    KEY IX_WFCondicaoTransicao (IDPassoDe, Resposta),
    CONSTRAINT FK_WFCondicaoTransicao_Passo FOREIGN KEY (IDPassoDe) REFERENCES WFPasso (IDPasso) ON DELETE CASCADE,
    CONSTRAINT FK_WFCondicaoTransicao_Condicao FOREIGN KEY (IDCondicao) REFERENCES WFCondicao (IDCondicao)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Trabalhos automáticos de uma transição (procedimento SPName a correr por um agendador).
CREATE TABLE IF NOT EXISTS WFPassoAutoConfig (
    IDPassoDe INT NOT NULL,
    IDPassoPara INT NOT NULL,
    JobActive TINYINT(1) NOT NULL DEFAULT 1,
    SPName VARCHAR(200) NOT NULL,
    IDAccount BIGINT NULL,
    DataAlteracao DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDPassoDe, IDPassoPara),
    CONSTRAINT FK_WFPassoAutoConfig_Transicao FOREIGN KEY (IDPassoDe, IDPassoPara) REFERENCES WFTransicao (IDPassoDe, IDPassoPara) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Tipos de entidade do workflow: cada um abre pedidos no seu processo.
CREATE TABLE IF NOT EXISTS WFTipoEntidade (
    IDTipoEntidade INT NOT NULL AUTO_INCREMENT,
    Descricao VARCHAR(200) NOT NULL,
    SPSelect VARCHAR(200) NULL,
    IDProcesso INT NOT NULL,
    IDAccount BIGINT NULL,
    DataAlteracao DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDTipoEntidade),
    UNIQUE KEY UK_WFTipoEntidade_Descricao (Descricao),
    CONSTRAINT FK_WFTipoEntidade_Processo FOREIGN KEY (IDProcesso) REFERENCES WFProcesso (IDProcesso)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Pedidos (os tickets do helpdesk: IDTicket = IDPedido, NumTicket) sobre uma entidade (IDEntidade:
-- o id do registo do tipo de entidade, p.ex. IDInscricao ou IDRequerimento).
CREATE TABLE IF NOT EXISTS WFPedido (
    IDPedido BIGINT NOT NULL AUTO_INCREMENT,
    NumTicket VARCHAR(30) NULL,
    IDTipoEntidade INT NOT NULL,
    IDEntidade BIGINT NOT NULL,
    IDProcesso INT NOT NULL,
    IDPassoActual INT NOT NULL,
    DataPasso DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    IDAccountCriacao BIGINT NULL,
    DataCriacao DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    IDAccountAtribuicao BIGINT NULL,
    PRIMARY KEY (IDPedido),
    KEY IX_WFPedido_Entidade (IDTipoEntidade, IDEntidade),
    KEY IX_WFPedido_Passo (IDPassoActual),
    CONSTRAINT FK_WFPedido_TipoEntidade FOREIGN KEY (IDTipoEntidade) REFERENCES WFTipoEntidade (IDTipoEntidade),
    CONSTRAINT FK_WFPedido_Processo FOREIGN KEY (IDProcesso) REFERENCES WFProcesso (IDProcesso),
    CONSTRAINT FK_WFPedido_Passo FOREIGN KEY (IDPassoActual) REFERENCES WFPasso (IDPasso)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS WFPedidoHistorico (
    IDHistorico BIGINT NOT NULL AUTO_INCREMENT,
    IDPedido BIGINT NOT NULL,
    IDPassoDe INT NULL,
    IDPassoPara INT NOT NULL,
    IDAccount BIGINT NULL,
    Data DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDHistorico),
    KEY IX_WFPedidoHistorico_Pedido (IDPedido),
    CONSTRAINT FK_WFPedidoHistorico_Pedido FOREIGN KEY (IDPedido) REFERENCES WFPedido (IDPedido) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS WFPedidoAnexo (
    IDFicheiro BIGINT NOT NULL AUTO_INCREMENT,
    IDPedido BIGINT NOT NULL,
    NomeFicheiro VARCHAR(300) NOT NULL,
    Descricao VARCHAR(300) NULL,
    Bytes DOUBLE NOT NULL DEFAULT 0,
    Ficheiro LONGBLOB NULL,
    IDAccount BIGINT NULL,
    Data DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDFicheiro),
    KEY IX_WFPedidoAnexo_Pedido (IDPedido),
    CONSTRAINT FK_WFPedidoAnexo_Pedido FOREIGN KEY (IDPedido) REFERENCES WFPedido (IDPedido) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Permissões de um utilizador ou grupo (AdminAccount) sobre um passo.
CREATE TABLE IF NOT EXISTS WFPassoPermissao (
    IDPasso INT NOT NULL,
    IDAccount INT NOT NULL,
    Ler TINYINT(1) NOT NULL DEFAULT 1,
    Escrever TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (IDPasso, IDAccount),
    CONSTRAINT FK_WFPassoPermissao_Passo FOREIGN KEY (IDPasso) REFERENCES WFPasso (IDPasso) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Processos "Inscrição Exame" (pedido aberto pelo ecrã de inscrição), "Requerimento Carta" e "Carta de Caçador"
-- (as chaves de HDTicket.KeysProcessos).
INSERT IGNORE INTO WFProcesso (IDProcesso, Descricao, KeyProcesso, Activo) VALUES
    (1, 'Inscrição Exame', 'InscricaoExame', 1), (2, 'Requerimento Carta', 'RequerimentosCarta', 1),
    (3, 'Carta de Caçador', 'CartasCaçador', 1);
INSERT IGNORE INTO WFPasso (IDPasso, IDProcesso, Descricao, Pergunta, Inicial, Final, Activo, Url, UrlParams, Ctrl) VALUES
    (1, 1, 'Inscrição submetida', 'Documentos conferidos?', 1, 0, 1, '~/Default.aspx', 'ctrl=~/Ctls/PedidoInscricao.ascx', '~/Ctls/PedidoInscricao.ascx'),
    (2, 1, 'Inscrição validada', 'Emitir carta?', 0, 0, 1, '~/Default.aspx', 'ctrl=~/Ctls/PedidoInscricao.ascx', '~/Ctls/PedidoInscricao.ascx'),
    (3, 1, 'Carta emitida', NULL, 0, 1, 1, NULL, NULL, NULL),
    (4, 1, 'Inscrição recusada', NULL, 0, 1, 1, NULL, NULL, NULL),
    (5, 2, 'Requerimento submetido', 'Requerimento deferido?', 1, 0, 1, NULL, NULL, NULL),
    (6, 2, 'Requerimento deferido', NULL, 0, 1, 1, NULL, NULL, NULL),
    (7, 2, 'Requerimento indeferido', NULL, 0, 1, 1, NULL, NULL, NULL),
    (8, 3, 'Carta por emitir', 'Emitir a carta?', 1, 0, 1, NULL, NULL, NULL),
    (9, 3, 'Carta emitida', NULL, 0, 1, 1, NULL, NULL, NULL);
INSERT IGNORE INTO WFTransicao (IDPassoDe, IDPassoPara, Resposta, Activo) VALUES
    (1, 2, 'Validar', 1), (1, 4, 'Recusar', 1), (2, 3, 'Emitir carta', 1), (5, 6, 'Deferir', 1), (5, 7, 'Indeferir', 1), (8, 9, 'Emitir', 1);
INSERT IGNORE INTO WFAccao (IDAccao, Descricao, SPName, Comentarios, Utilizador) VALUES
    (1, 'Carta de Caçador', 'AnexaCartaCacador', 'Anexa a carta de caçador (PDF) ao pedido', 1),
    (2, 'Guia Substituição', 'AnexaGuiaSubstituicao', 'Anexa a guia de substituição (PDF) ao pedido', 1),
    (3, 'Processo crime: condenado', 'ProcessoCrime_CondenarPorCrime', NULL, 1);
INSERT IGNORE INTO WFAccaoTransicao (IDPassoDe, IDPassoPara, IDAccao) VALUES (2, 3, 1), (8, 9, 1);
INSERT IGNORE INTO WFTipoEntidade (IDTipoEntidade, Descricao, SPSelect, IDProcesso) VALUES
    (1, 'Inscrição Exame', NULL, 1), (2, 'Requerimento Carta', NULL, 2), (3, 'Carta de Caçador', NULL, 3);
INSERT IGNORE INTO WFPassoPermissao (IDPasso, IDAccount, Ler, Escrever) VALUES
    (1, 17, 1, 0), (2, 17, 1, 0), (3, 17, 1, 0), (5, 17, 1, 0);

-- ---------------------------------------------------------------------------------------------
-- Backoffice: grupos, filas, séries, agências, postos, núcleos, centros de custo
-- ---------------------------------------------------------------------------------------------
-- Filiais das delegações (as agências, postos, núcleos e centros de custo pertencem a uma filial).
INSERT IGNORE INTO AdminFilial (IDEmpresa, IDFilial, Filial, Morada, Contacto) VALUES
    (1, 2, 'Delegação do Porto', NULL, NULL), (1, 3, 'Delegação de Faro', NULL, NULL);

-- Clientes do helpdesk: contas AdminAccount com os dados de cliente. SemCriacaoFactura: os tickets
-- do cliente não criam factura.
CREATE TABLE IF NOT EXISTS AdminCliente (
    IDAccount INT NOT NULL,
    Telemovel VARCHAR(30) NULL,
    IDClienteBCCS BIGINT NULL,
    TicketsEmpresa TINYINT(1) NOT NULL DEFAULT 0,
    SemCriacaoFactura TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (IDAccount),
    CONSTRAINT FK_AdminCliente_Account FOREIGN KEY (IDAccount) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Agências de uma filial.
CREATE TABLE IF NOT EXISTS AdminAgencia (
    IDAgencia INT NOT NULL AUTO_INCREMENT,
    IDEmpresa INT NOT NULL,
    IDFilial INT NOT NULL,
    Agencia VARCHAR(100) NOT NULL,
    PRIMARY KEY (IDAgencia),
    CONSTRAINT FK_AdminAgencia_Filial FOREIGN KEY (IDEmpresa, IDFilial) REFERENCES AdminFilial (IDEmpresa, IDFilial) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Colaboradores do backoffice: a agência e as preferências (flags) de cada conta.
CREATE TABLE IF NOT EXISTS AdminColaborador (
    IDAccount INT NOT NULL,
    IDAgencia INT NULL,
    PodeCriarNumsServico TINYINT(1) NOT NULL DEFAULT 0,
    PodeEvitarCriacaoFactura TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (IDAccount),
    CONSTRAINT FK_AdminColaborador_Account FOREIGN KEY (IDAccount) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE,
    CONSTRAINT FK_AdminColaborador_Agencia FOREIGN KEY (IDAgencia) REFERENCES AdminAgencia (IDAgencia) ON DELETE SET NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Postos de atendimento de uma filial e os utilizadores de cada posto.
CREATE TABLE IF NOT EXISTS AdminPosto (
    IDPosto INT NOT NULL AUTO_INCREMENT,
    IDEmpresa INT NOT NULL,
    IDFilial INT NOT NULL,
    Posto VARCHAR(100) NOT NULL,
    PRIMARY KEY (IDPosto),
    CONSTRAINT FK_AdminPosto_Filial FOREIGN KEY (IDEmpresa, IDFilial) REFERENCES AdminFilial (IDEmpresa, IDFilial) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS AdminPostoUtilizador (
    IDPosto INT NOT NULL,
    IDAccount INT NOT NULL,
    PRIMARY KEY (IDPosto, IDAccount),
    CONSTRAINT FK_AdminPostoUtilizador_Posto FOREIGN KEY (IDPosto) REFERENCES AdminPosto (IDPosto) ON DELETE CASCADE,
    CONSTRAINT FK_AdminPostoUtilizador_Account FOREIGN KEY (IDAccount) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Núcleos (os mesmos IDs da lista DropDowns 58) de uma filial e os seus utilizadores.
CREATE TABLE IF NOT EXISTS AdminNucleo (
    IDNucleo INT NOT NULL,
    IDEmpresa INT NOT NULL,
    IDFilial INT NOT NULL,
    Nucleo VARCHAR(100) NOT NULL,
    PRIMARY KEY (IDNucleo),
    CONSTRAINT FK_AdminNucleo_Filial FOREIGN KEY (IDEmpresa, IDFilial) REFERENCES AdminFilial (IDEmpresa, IDFilial) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS AdminNucleoUtilizador (
    IDNucleo INT NOT NULL,
    IDAccount INT NOT NULL,
    PRIMARY KEY (IDNucleo, IDAccount),
    CONSTRAINT FK_AdminNucleoUtilizador_Nucleo FOREIGN KEY (IDNucleo) REFERENCES AdminNucleo (IDNucleo) ON DELETE CASCADE,
    CONSTRAINT FK_AdminNucleoUtilizador_Account FOREIGN KEY (IDAccount) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Centros de custo de cada filial.
CREATE TABLE IF NOT EXISTS AdminCentroCusto (
    IDCentroCusto INT NOT NULL AUTO_INCREMENT,
    CentroCusto VARCHAR(100) NOT NULL,
    IDEmpresa INT NOT NULL,
    IDFilial INT NOT NULL,
    PRIMARY KEY (IDCentroCusto),
    CONSTRAINT FK_AdminCentroCusto_Filial FOREIGN KEY (IDEmpresa, IDFilial) REFERENCES AdminFilial (IDEmpresa, IDFilial) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Séries de numeração: os códigos e o último número de cada código, ano e parâmetros.
CREATE TABLE IF NOT EXISTS AdminCodigosSeries (
    Codigo VARCHAR(20) NOT NULL,
    Descricao VARCHAR(100) NOT NULL,
    PRIMARY KEY (Codigo)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS AdminSeries (
    Codigo VARCHAR(20) NOT NULL,
    Ano INT NOT NULL,
    Param1 VARCHAR(50) NOT NULL DEFAULT '',
    Param2 VARCHAR(50) NOT NULL DEFAULT '',
    Numero BIGINT NOT NULL DEFAULT 0,
    IDAccountUpdate BIGINT NULL,
    DataUpdate DATETIME NULL,
    PRIMARY KEY (Codigo, Ano, Param1, Param2),
    CONSTRAINT FK_AdminSeries_Codigo FOREIGN KEY (Codigo) REFERENCES AdminCodigosSeries (Codigo)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Helpdesk: grupos (membros, responsáveis e filas), filas, destinos, categorias de FAQ e tipos de ticket.
CREATE TABLE IF NOT EXISTS HD_Grupos (
    IDGrupo INT NOT NULL AUTO_INCREMENT,
    Descricao VARCHAR(100) NOT NULL,
    IDAccountUpdate BIGINT NULL,
    DataUpdate DATETIME NULL,
    PRIMARY KEY (IDGrupo)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS HD_GruposMembros (
    IDGrupo INT NOT NULL,
    IDAccount INT NOT NULL,
    IDAccountUpdate BIGINT NULL,
    PRIMARY KEY (IDGrupo, IDAccount),
    CONSTRAINT FK_HD_GruposMembros_Grupo FOREIGN KEY (IDGrupo) REFERENCES HD_Grupos (IDGrupo) ON DELETE CASCADE,
    CONSTRAINT FK_HD_GruposMembros_Account FOREIGN KEY (IDAccount) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS HD_GruposResponsaveis (
    IDGrupo INT NOT NULL,
    IDAccount INT NOT NULL,
    PRIMARY KEY (IDGrupo, IDAccount),
    CONSTRAINT FK_HD_GruposResponsaveis_Grupo FOREIGN KEY (IDGrupo) REFERENCES HD_Grupos (IDGrupo) ON DELETE CASCADE,
    CONSTRAINT FK_HD_GruposResponsaveis_Account FOREIGN KEY (IDAccount) REFERENCES AdminAccount (IDAccount) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS HD_Queues (
    IDQueue INT NOT NULL AUTO_INCREMENT,
    Descricao VARCHAR(100) NOT NULL,
    IDAccountUpdate BIGINT NULL,
    DataUpdate DATETIME NULL,
    PRIMARY KEY (IDQueue)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS HD_GruposQueues (
    IDGrupo INT NOT NULL,
    IDQueue INT NOT NULL,
    PRIMARY KEY (IDGrupo, IDQueue),
    CONSTRAINT FK_HD_GruposQueues_Grupo FOREIGN KEY (IDGrupo) REFERENCES HD_Grupos (IDGrupo) ON DELETE CASCADE,
    CONSTRAINT FK_HD_GruposQueues_Queue FOREIGN KEY (IDQueue) REFERENCES HD_Queues (IDQueue) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS HD_Destinos (
    IDDestino INT NOT NULL AUTO_INCREMENT,
    Descricao VARCHAR(100) NOT NULL,
    IDQueue INT NOT NULL,
    IDAccountUpdate BIGINT NULL,
    DataUpdate DATETIME NULL,
    PRIMARY KEY (IDDestino),
    CONSTRAINT FK_HD_Destinos_Queue FOREIGN KEY (IDQueue) REFERENCES HD_Queues (IDQueue)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS HD_FAQCategorias (
    IDCategoria INT NOT NULL AUTO_INCREMENT,
    Descricao VARCHAR(100) NOT NULL,
    IDAccountUpdate BIGINT NULL,
    DataUpdate DATETIME NULL,
    PRIMARY KEY (IDCategoria)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Um tipo apagado fica inactivo (os tickets que já o têm guardam-no).
CREATE TABLE IF NOT EXISTS HD_TiposTickets (
    IDTipoTicket INT NOT NULL AUTO_INCREMENT,
    Descricao VARCHAR(100) NOT NULL,
    Activo TINYINT(1) NOT NULL DEFAULT 1,
    IDAccountUpdate BIGINT NULL,
    DataUpdate DATETIME NULL,
    PRIMARY KEY (IDTipoTicket)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Permissões de uma conta (ou grupo) sobre as transições do workflow (as dos passos estão em
-- WFPassoPermissao, na parte do workflow).
CREATE TABLE IF NOT EXISTS WFTransicaoPermissao (
    IDAccount INT NOT NULL,
    IDPassoDe INT NOT NULL,
    IDPassoPara INT NOT NULL,
    Executar TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (IDAccount, IDPassoDe, IDPassoPara)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Colaboradores (1201-1203) e clientes (1204-1205) do backoffice.
INSERT IGNORE INTO AdminAccount (IDAccount, Account, Description, Password, IsGroup, Email, Desactivado, IDEmpresaDefault, IDFilialDefault) VALUES
    (1201, 'ana.ferreira', 'Ana Ferreira', '', 0, 'ana.ferreira@exemplo.pt', 0, 1, 1),
    (1202, 'joao.matos', 'João Matos', '', 0, 'joao.matos@exemplo.pt', 0, 1, 1),
    (1203, 'rui.costa', 'Rui Costa', '', 0, 'rui.costa@exemplo.pt', 0, 1, 2),
    (1204, 'clube.evora', 'Clube de Caçadores de Évora', '', 0, 'geral@clubecacadoresevora.pt', 0, 1, 1),
    (1205, 'assoc.minho', 'Associação de Caçadores do Minho', '', 0, 'geral@cacadoresminho.pt', 0, 1, 1);
INSERT IGNORE INTO AdminAccountEmpresaFilial (IDAccount, IDEmpresa, IDFilial) VALUES
    (1201, 1, 1), (1202, 1, 1), (1203, 1, 2), (1204, 1, 1), (1205, 1, 1);
INSERT IGNORE INTO AdminCliente (IDAccount, Telemovel, IDClienteBCCS, TicketsEmpresa, SemCriacaoFactura) VALUES
    (1204, '912345678', 5001, 1, 0), (1205, '934567890', 5002, 0, 0);
INSERT IGNORE INTO AdminAgencia (IDAgencia, IDEmpresa, IDFilial, Agencia) VALUES
    (1, 1, 1, 'Agência Lisboa - Centro'), (2, 1, 1, 'Agência Lisboa - Oriente'), (3, 1, 2, 'Agência do Porto');
INSERT IGNORE INTO AdminColaborador (IDAccount, IDAgencia, PodeCriarNumsServico, PodeEvitarCriacaoFactura) VALUES
    (1201, 1, 1, 1), (1202, NULL, 0, 0), (1203, 3, 1, 0);
INSERT IGNORE INTO AdminPosto (IDPosto, IDEmpresa, IDFilial, Posto) VALUES
    (1, 1, 1, 'Posto de atendimento de Lisboa'), (2, 1, 1, 'Posto da Loja do Cidadão'), (3, 1, 2, 'Posto de atendimento do Porto');
INSERT IGNORE INTO AdminPostoUtilizador (IDPosto, IDAccount) VALUES (1, 1201), (1, 1202), (3, 1203);
INSERT IGNORE INTO AdminNucleo (IDNucleo, IDEmpresa, IDFilial, Nucleo) VALUES
    (1, 1, 1, 'Núcleo de Lisboa'), (2, 1, 2, 'Núcleo do Porto'), (3, 1, 3, 'Núcleo de Faro');
INSERT IGNORE INTO AdminNucleoUtilizador (IDNucleo, IDAccount) VALUES (1, 1201), (1, 1202), (2, 1203);
INSERT IGNORE INTO AdminCentroCusto (IDCentroCusto, CentroCusto, IDEmpresa, IDFilial) VALUES
    (1, 'Serviços centrais', 1, 1), (2, 'Delegação do Porto', 1, 2), (3, 'Delegação de Faro', 1, 3);
INSERT IGNORE INTO AdminCodigosSeries (Codigo, Descricao) VALUES
    ('INSC', 'Inscrições em exame'), ('REQ', 'Requerimentos'), ('CARTA', 'Cartas de caçador'), ('GUIA', 'Guias de pagamento');
INSERT IGNORE INTO AdminSeries (Codigo, Ano, Param1, Param2, Numero) VALUES
    ('INSC', 2026, '', '', 125), ('REQ', 2026, '', '', 48), ('CARTA', 2026, 'LX', '', 310), ('CARTA', 2026, 'PT', '', 122);
INSERT IGNORE INTO HD_Grupos (IDGrupo, Descricao) VALUES (1, 'Atendimento'), (2, 'Licenciamento'), (3, 'Tesouraria');
INSERT IGNORE INTO HD_GruposMembros (IDGrupo, IDAccount) VALUES (1, 1201), (1, 1202), (2, 1202), (2, 1203), (3, 1201);
INSERT IGNORE INTO HD_GruposResponsaveis (IDGrupo, IDAccount) VALUES (1, 1201), (2, 1203);
INSERT IGNORE INTO HD_Queues (IDQueue, Descricao) VALUES (1, 'Inscrições em exame'), (2, 'Cartas de caçador'), (3, 'Pagamentos');
INSERT IGNORE INTO HD_GruposQueues (IDGrupo, IDQueue) VALUES (1, 1), (1, 3), (2, 2), (3, 3);
INSERT IGNORE INTO HD_Destinos (IDDestino, Descricao, IDQueue) VALUES
    (1, 'Secretaria de exames', 1), (2, 'Emissão de cartas', 2), (3, 'Tesouraria', 3);
INSERT IGNORE INTO HD_FAQCategorias (IDCategoria, Descricao) VALUES (1, 'Inscrições'), (2, 'Pagamentos'), (3, 'Cartas de caçador');
INSERT IGNORE INTO HD_TiposTickets (IDTipoTicket, Descricao, Activo) VALUES
    (1, 'Pedido de informação', 1), (2, 'Reclamação', 1), (3, 'Pedido de documentos', 0);
INSERT IGNORE INTO WFPassoPermissao (IDPasso, IDAccount, Ler, Escrever) VALUES (1, 1201, 1, 1), (2, 1201, 1, 0), (1, 1202, 1, 0);
INSERT IGNORE INTO WFTransicaoPermissao (IDAccount, IDPassoDe, IDPassoPara, Executar) VALUES (1201, 1, 2, 1), (1201, 2, 3, 1), (1202, 1, 2, 0);
INSERT INTO AdminLog (IDLogType, DataInicio, DataFim, IDApplication, IDEmpresa, IDFilial, IDAccount, Source, Message)
SELECT t.IDLogType, '2026-01-05 09:00:00', '2026-01-05 09:00:01', 1, 1, 1, 1201, 'Admin', v.Message
FROM AdminLogType t
JOIN (SELECT 'LOG' AS Cod, 'Entrada no backoffice' AS Message UNION ALL SELECT 'ERRO', 'Falha ao enviar o e-mail de notificação'
      UNION ALL SELECT 'INF', 'Série INSC de 2026 actualizada') v ON v.Cod = t.CodLogType
WHERE NOT EXISTS (SELECT 1 FROM AdminLog l WHERE l.Source = 'Admin' AND l.Message = v.Message);


-- ---------------------------------------------------------------------------------------------
-- Navegação, acessos, áreas, autos de infracção e seguradoras
-- ---------------------------------------------------------------------------------------------
-- Navegação da aplicação: áreas (TipoMenu 1, botões de BarraMenu.xml), grupos (2, grupos dos
-- ficheiros de menu) e itens (3, ecrãs). ID é o código de permissão (AdminNavigationGranted.P).
CREATE TABLE IF NOT EXISTS Navegacao (
    ID INT NOT NULL,
    Descricao VARCHAR(200) NOT NULL,
    TipoMenu TINYINT NOT NULL,
    ParentID INT NULL,
    Ctrl VARCHAR(300) NULL,
    Ordem INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ID),
    KEY IX_Navegacao_Parent (TipoMenu, ParentID)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

INSERT IGNORE INTO Navegacao (ID, Descricao, TipoMenu, ParentID, Ctrl, Ordem) VALUES
    (110, 'Início', 1, NULL, NULL, 1), (111, 'Início', 2, 110, NULL, 1), (112, 'Início', 3, 111, '~/Ctls/Home/Home.ascx', 1),
    (120, 'Novo Requerimento', 1, NULL, NULL, 2), (121, 'Requerimentos', 2, 120, NULL, 1),
    (122, 'Novo Requerimento', 3, 121, '~/Ctls/Requerimentos/RequerimentoNovo.ascx', 1),
    (130, 'Inscrição em Exame', 1, NULL, NULL, 3), (131, 'Exames', 2, 130, NULL, 1),
    (132, 'Nova Inscrição', 3, 131, '~/Ctls/PedidoInscricao.ascx', 1),
    (140, 'Pagamentos Pendentes', 1, NULL, NULL, 4), (141, 'Pagamentos', 2, 140, NULL, 1),
    (142, 'Pagamentos Pendentes', 3, 141, '~/Ctls/PagamentosPendentes.ascx', 1),
    (150, 'Dados do Utilizador', 1, NULL, NULL, 5), (151, 'Utilizador', 2, 150, NULL, 1),
    (152, 'Alteração de dados do Utilizador', 3, 151, '~/Ctls/EditarDadosUtilizador.ascx', 1),
    (160, 'Dados da Entidade', 1, NULL, NULL, 6), (161, 'Entidades', 2, 160, NULL, 1),
    (162, 'Alteração de dados da Entidade', 3, 161, '~/Ctls/Entidades/AlteracaoDadosEntidade.ascx', 1);

-- Grupo "Consulta" (1301): só o início e os dados do utilizador; a conta 1302 pertence-lhe. A conta
-- 1303 não tem grupo nem permissões de navegação.
INSERT IGNORE INTO AdminAccount (IDAccount, Account, Description, Password, IsGroup, Email, Desactivado, IDEmpresaDefault, IDFilialDefault)
VALUES (1301, 'Consulta', 'Consulta', '', 1, NULL, 0, 1, 1),
       (1302, 'consulta@localhost', 'Utilizador de Consulta', '', 0, 'consulta@localhost', 0, 1, 1),
       (1303, 'sem.acessos@localhost', 'Utilizador sem acessos', '', 0, 'sem.acessos@localhost', 0, 1, 1);
INSERT IGNORE INTO AdminAccountGroup (IDAccount, IDGroup) VALUES (1302, 1301);
INSERT IGNORE INTO AdminAccountEmpresaFilial (IDAccount, IDEmpresa, IDFilial) VALUES (1301, 1, 1), (1302, 1, 1);
INSERT IGNORE INTO AdminPermissionGranted (IDEmpresa, IDApplication, IDAccount) VALUES (1, 1, 1301);
INSERT IGNORE INTO AdminNavigationGranted (IDAccount, P) VALUES (1301, 100), (1301, 110), (1301, 111), (1301, 112),
    (1301, 150), (1301, 151), (1301, 152);

-- Autos de notícia: a infracção verificada (tipo: DropDowns 36; entidade autuante: DropDowns 37;
-- concelho: DivisaoAdministrativa nível 2).
CREATE TABLE IF NOT EXISTS INF_Autos (
    IDAuto BIGINT NOT NULL AUTO_INCREMENT,
    NumAuto VARCHAR(30) NOT NULL,
    DataAuto DATETIME NOT NULL,
    IDTipoInfraccao INT NOT NULL,
    IDEntidadeAutuante INT NULL,
    IDConcelho INT NULL,
    Local VARCHAR(200) NULL,
    Descricao TEXT NULL,
    IDAccount BIGINT NULL,
    DataRegisto DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDAuto)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Estados dos processos por tipo de processo (DropDowns 35); Fechado = 1: processo encerrado.
CREATE TABLE IF NOT EXISTS INF_EstadosProcesso (
    IDEstado INT NOT NULL,
    IDTipoProcesso INT NOT NULL,
    Descricao VARCHAR(100) NOT NULL,
    Fechado TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (IDEstado)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Processos (contra-ordenação ou crime): um por auto e infractor. O pedido de workflow do processo
-- é o WFPedido do tipo de entidade 'Processo de Infracção' com IDEntidade = IDProcesso.
CREATE TABLE IF NOT EXISTS INF_Processos (
    IDProcesso BIGINT NOT NULL AUTO_INCREMENT,
    NumProcesso BIGINT NOT NULL,
    IDAuto BIGINT NOT NULL,
    IDTipoProcesso INT NOT NULL,
    IDEntidadeInfractora BIGINT NOT NULL,
    DataInfraccao DATETIME NOT NULL,
    IDEstado INT NOT NULL,
    DataEstado DATETIME NOT NULL,
    CartaApreendida TINYINT(1) NOT NULL DEFAULT 0,
    Inibido TINYINT(1) NOT NULL DEFAULT 0,
    DataInibicao DATE NULL,
    DataDecisao DATE NULL,
    OutraDecisao VARCHAR(500) NULL,
    InstrumentosPerdidos VARCHAR(500) NULL,
    Observacoes TEXT NULL,
    IDAccount BIGINT NULL,
    DataRegisto DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDProcesso),
    UNIQUE KEY UK_INF_Processos_Num (NumProcesso),
    UNIQUE KEY UK_INF_Processos_AutoInfractor (IDAuto, IDEntidadeInfractora),
    KEY IX_INF_Processos_Entidade (IDEntidadeInfractora),
    CONSTRAINT FK_INF_Processos_Auto FOREIGN KEY (IDAuto) REFERENCES INF_Autos (IDAuto),
    CONSTRAINT FK_INF_Processos_Estado FOREIGN KEY (IDEstado) REFERENCES INF_EstadosProcesso (IDEstado)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Propriedades que cada tipo de processo regista, e os seus valores por processo.
CREATE TABLE IF NOT EXISTS INF_TiposProcessoPropriedades (
    IDPropriedade INT NOT NULL,
    IDTipoProcesso INT NOT NULL,
    Propriedade VARCHAR(50) NOT NULL,
    Descricao VARCHAR(200) NOT NULL,
    TipoDados VARCHAR(20) NOT NULL DEFAULT 'Texto',
    Ordem INT NOT NULL DEFAULT 0,
    PRIMARY KEY (IDPropriedade),
    UNIQUE KEY UK_INF_TiposProcessoPropriedades (IDTipoProcesso, Propriedade)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS INF_ProcessosPropriedades (
    IDProcesso BIGINT NOT NULL,
    Propriedade VARCHAR(50) NOT NULL,
    Valor TEXT NULL,
    IDAccount BIGINT NULL,
    DataAlteracao DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDProcesso, Propriedade),
    CONSTRAINT FK_INF_ProcessosPropriedades_Processo FOREIGN KEY (IDProcesso) REFERENCES INF_Processos (IDProcesso) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Decisões dos processos crime (ids de DropDowns 39 e seguintes) por categoria; Suspensao: decisão
-- de suspensão provisória do processo; Inibicao: inibe o exercício da caça.
CREATE TABLE IF NOT EXISTS INF_Decisoes (
    IDDecisao INT NOT NULL,
    Descricao VARCHAR(200) NOT NULL,
    Categoria VARCHAR(50) NOT NULL,
    Suspensao TINYINT(1) NOT NULL DEFAULT 0,
    Inibicao TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (IDDecisao)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Decisões tomadas em cada processo (Activo = 0: substituída por decisão posterior).
CREATE TABLE IF NOT EXISTS INF_ProcessosDecisoes (
    IDProcessoDecisao BIGINT NOT NULL AUTO_INCREMENT,
    IDProcesso BIGINT NOT NULL,
    IDDecisao INT NOT NULL,
    DataDecisao DATE NOT NULL,
    DataInicioDecisao DATE NULL,
    DataFimDecisao DATE NULL,
    Inibido TINYINT(1) NOT NULL DEFAULT 0,
    CartaApreendida TINYINT(1) NOT NULL DEFAULT 0,
    Observacoes TEXT NULL,
    Activo TINYINT(1) NOT NULL DEFAULT 1,
    IDAccount BIGINT NULL,
    DataRegisto DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDProcessoDecisao),
    KEY IX_INF_ProcessosDecisoes_Processo (IDProcesso),
    CONSTRAINT FK_INF_ProcessosDecisoes_Processo FOREIGN KEY (IDProcesso) REFERENCES INF_Processos (IDProcesso) ON DELETE CASCADE,
    CONSTRAINT FK_INF_ProcessosDecisoes_Decisao FOREIGN KEY (IDDecisao) REFERENCES INF_Decisoes (IDDecisao)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Material apreendido de um processo crime: recepção (Tipo 'R') e encaminhamento (Tipo 'E').
CREATE TABLE IF NOT EXISTS INF_ProcessosMaterial (
    IDMaterial BIGINT NOT NULL AUTO_INCREMENT,
    IDProcesso BIGINT NOT NULL,
    Tipo CHAR(1) NOT NULL,
    Data DATETIME NOT NULL,
    Descricao TEXT NULL,
    IDAccount BIGINT NULL,
    DataRegisto DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDMaterial),
    KEY IX_INF_ProcessosMaterial (IDProcesso, Tipo),
    CONSTRAINT FK_INF_ProcessosMaterial_Processo FOREIGN KEY (IDProcesso) REFERENCES INF_Processos (IDProcesso) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Descrição dos factos de cada infracção (tipo: DropDowns 36) de um processo.
CREATE TABLE IF NOT EXISTS INF_ProcessosDescricoes (
    IDProcesso BIGINT NOT NULL,
    IDTipoInfraccao INT NOT NULL,
    Descricao TEXT NOT NULL,
    IDAccount BIGINT NULL,
    DataAlteracao DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDProcesso, IDTipoInfraccao),
    CONSTRAINT FK_INF_ProcessosDescricoes_Processo FOREIGN KEY (IDProcesso) REFERENCES INF_Processos (IDProcesso) ON DELETE CASCADE
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Seguradoras (seguro de responsabilidade civil do caçador), mantidas por REP_GerirSeguradoras.
CREATE TABLE IF NOT EXISTS Seguradoras (
    IDSeguradora INT NOT NULL AUTO_INCREMENT,
    Descricao VARCHAR(200) NOT NULL,
    Estado INT NOT NULL DEFAULT 1,
    LastUserID BIGINT NULL,
    DataAlteracao DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    PRIMARY KEY (IDSeguradora),
    UNIQUE KEY UK_Seguradoras_Descricao (Descricao)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

INSERT IGNORE INTO Seguradoras (IDSeguradora, Descricao) VALUES (1, 'Fidelidade'), (2, 'Tranquilidade'), (3, 'Allianz Portugal');

INSERT IGNORE INTO INF_EstadosProcesso (IDEstado, IDTipoProcesso, Descricao, Fechado) VALUES
    (1, 1, 'Em instrução', 0), (2, 1, 'Decidido', 0), (3, 1, 'Arquivado', 1),
    (4, 2, 'Em inquérito', 0), (5, 2, 'Suspenso provisoriamente', 0), (6, 2, 'Transitado em julgado', 1);

INSERT IGNORE INTO INF_TiposProcessoPropriedades (IDPropriedade, IDTipoProcesso, Propriedade, Descricao, TipoDados, Ordem) VALUES
    (1, 1, 'ValorCoima', 'Valor da coima', 'Decimal', 1), (2, 1, 'Instrutor', 'Instrutor do processo', 'Texto', 2),
    (3, 2, 'Tribunal', 'Tribunal', 'Texto', 1), (4, 2, 'NUIPC', 'Número único de identificação do processo-crime', 'Texto', 2),
    (5, 2, 'ArmaApreendida', 'Arma apreendida', 'Booleano', 3);

INSERT IGNORE INTO INF_Decisoes (IDDecisao, Descricao, Categoria, Suspensao, Inibicao) VALUES
    (1, 'Condenação', 'Final', 0, 1), (2, 'Absolvição', 'Final', 0, 0), (3, 'Arquivamento', 'Final', 0, 0),
    (4, 'Suspensão provisória do processo', 'Suspensão', 1, 0), (5, 'Suspensão com injunção de não caçar', 'Suspensão', 1, 1),
    (6, 'Perda de instrumentos a favor do Estado', 'Acessória', 0, 0), (7, 'Interdição do direito de caçar', 'Acessória', 0, 1);

-- Infractor dos processos de exemplo (uma entidade como as de cima).
INSERT IGNORE INTO Entidades (IDEntidade, NomeEntidade, NContribuinte, IDDI, NDocDI, DtNascimento, Sexo, IDPaisNacionalidade, MoradaP, LocalidadeP)
VALUES (1301, 'Joaquim Infractor Sousa', '345678901', 2, '13456789', '1975-03-02', 'M', 1, 'Rua do Campo, 3', 'Évora');

-- Dois autos do mesmo infractor: um processo de contra-ordenação e um processo crime.
INSERT IGNORE INTO INF_Autos (IDAuto, NumAuto, DataAuto, IDTipoInfraccao, IDEntidadeAutuante, IDConcelho, Local, Descricao) VALUES
    (1, 'AN-2025/0001', '2025-10-12 08:30:00', 3, 1, 1106, 'Monsanto', 'Caçador sem seguro válido'),
    (2, 'AN-2025/0002', '2025-11-03 16:00:00', 1, 2, 1312, 'Ramalde', 'Exercício da caça sem carta');
INSERT IGNORE INTO INF_Processos (IDProcesso, NumProcesso, IDAuto, IDTipoProcesso, IDEntidadeInfractora, DataInfraccao, IDEstado, DataEstado) VALUES
    (1, 20250001, 1, 1, 1301, '2025-10-12 08:30:00', 1, '2025-10-13'),
    (2, 20250002, 2, 2, 1301, '2025-11-03 16:00:00', 4, '2025-11-04');
INSERT IGNORE INTO INF_ProcessosPropriedades (IDProcesso, Propriedade, Valor) VALUES (1, 'ValorCoima', '250.00'), (2, 'Tribunal', 'Tribunal Judicial da Comarca do Porto');

-- Workflow dos processos de infracção (tabelas do workflow): o pedido de cada processo.
INSERT IGNORE INTO WFProcesso (IDProcesso, Descricao, KeyProcesso, Activo) VALUES (13, 'Processo de Infracção', 'ProcessoInfraccao', 1);
INSERT IGNORE INTO WFPasso (IDPasso, IDProcesso, Descricao, Pergunta, Inicial, Final, Activo) VALUES
    (131, 13, 'Processo instaurado', 'Processo decidido?', 1, 0, 1), (132, 13, 'Processo decidido', NULL, 0, 1, 1);
INSERT IGNORE INTO WFTransicao (IDPassoDe, IDPassoPara, Resposta, Activo) VALUES (131, 132, 'Decidir', 1);
INSERT IGNORE INTO WFTipoEntidade (IDTipoEntidade, Descricao, SPSelect, IDProcesso) VALUES (13, 'Processo de Infracção', NULL, 13);
INSERT INTO WFPedido (IDTipoEntidade, IDEntidade, IDProcesso, IDPassoActual)
SELECT 13, p.IDProcesso, 13, 131 FROM INF_Processos p
WHERE p.IDProcesso IN (1, 2) AND NOT EXISTS (SELECT 1 FROM WFPedido w WHERE w.IDTipoEntidade = 13 AND w.IDEntidade = p.IDProcesso);
UPDATE WFPedido SET NumTicket = CONCAT(YEAR(DataCriacao), '/', LPAD(IDPedido, 6, '0')) WHERE IDTipoEntidade = 13 AND NumTicket IS NULL;

-- ---------------------------------------------------------------------------------------------
-- Tabelas de referência, modelos de mail automático e preferências
-- ---------------------------------------------------------------------------------------------
-- Estado (1 activo, 0 inactivo) das listas e tabelas de referência mantidas por REP_Gerir*: as combos só
-- mostram as activas. As listas simples (épocas 13, chamadas 14, fases 8, modos de pagamento 10, motivos de
-- guia 11, motivos de alteração 19, grupos 29 e tipos 30 de produtos) ficam na própria DropDowns.
ALTER TABLE DropDowns ADD COLUMN IF NOT EXISTS Estado INT NOT NULL DEFAULT 1;
ALTER TABLE Paises ADD COLUMN IF NOT EXISTS Estado INT NOT NULL DEFAULT 1;
ALTER TABLE DocumentosIdentificacao ADD COLUMN IF NOT EXISTS Abrev VARCHAR(10) NULL,
    ADD COLUMN IF NOT EXISTS Estado INT NOT NULL DEFAULT 1;
ALTER TABLE TiposEntidade ADD COLUMN IF NOT EXISTS Estado INT NOT NULL DEFAULT 1;
ALTER TABLE Impostos ADD COLUMN IF NOT EXISTS IDProduto INT NULL;
ALTER TABLE Helper ADD COLUMN IF NOT EXISTS IDUser INT NULL, ADD COLUMN IF NOT EXISTS DataAlteracao DATETIME NULL;
-- Parâmetros que o backoffice pode alterar (EX_GetAdminParametersAllowChange).
ALTER TABLE AdminParameter ADD COLUMN IF NOT EXISTS Descricao VARCHAR(200) NULL,
    ADD COLUMN IF NOT EXISTS AllowChange TINYINT(1) NOT NULL DEFAULT 0;

-- Quem alterou as tabelas de referência (TipoAccao 2 adicionar, 3 actualizar, 4 eliminar).
CREATE TABLE IF NOT EXISTS ReferenciaAlteracoes (
    IDAlteracao BIGINT NOT NULL AUTO_INCREMENT,
    Tabela VARCHAR(50) NOT NULL,
    IDRegisto INT NULL,
    TipoAccao INT NOT NULL,
    UserID BIGINT NULL,
    DataAlteracao DATETIME NOT NULL,
    PRIMARY KEY (IDAlteracao)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

CREATE TABLE IF NOT EXISTS TiposMoeda (
    IDTipoMoeda INT NOT NULL,
    Descricao VARCHAR(50) NOT NULL,
    Simbolo VARCHAR(5) NOT NULL,
    Estado INT NOT NULL DEFAULT 1,
    PRIMARY KEY (IDTipoMoeda)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Tabela de preços: valor de um produto (por tipo de exame/prova e modalidade) a partir de uma data.
CREATE TABLE IF NOT EXISTS TabelaPrecos (
    IDTabelaPrecos INT NOT NULL AUTO_INCREMENT,
    Descricao VARCHAR(200) NOT NULL,
    DataEntradaVigor DATETIME NOT NULL,
    EpocaVenatoria VARCHAR(20) NULL,
    IDProduto INT NOT NULL,
    IDTipoExame INT NULL,
    IDTipoProva INT NULL,
    IDModalidadeTipoServ INT NULL,
    IDTipoMoeda INT NOT NULL DEFAULT 1,
    ValorUnitarioVenda DECIMAL(10,2) NOT NULL DEFAULT 0,
    ValorUnitarioCusto DECIMAL(10,2) NOT NULL DEFAULT 0,
    PercVendaCusto DECIMAL(7,2) NOT NULL DEFAULT 0,
    Estado INT NOT NULL DEFAULT 1,
    PRIMARY KEY (IDTabelaPrecos)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Modelos dos mails automáticos (Codigo = KeyIdent de COM_SELECT_AutoEmailMensagem).
CREATE TABLE IF NOT EXISTS AutoEmailMensagem (
    IDTemplate INT NOT NULL AUTO_INCREMENT,
    Codigo VARCHAR(50) NOT NULL,
    Assunto VARCHAR(200) NOT NULL,
    Mensagem TEXT NULL,
    MensagemHTML TEXT NULL,
    IsHtml TINYINT(1) NOT NULL DEFAULT 0,
    IDUser BIGINT NULL,
    DataAlteracao DATETIME NULL,
    PRIMARY KEY (IDTemplate),
    UNIQUE KEY UK_AutoEmailMensagem_Codigo (Codigo)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Preferências de cada conta (Utils.GetPreferencia/SetPreferencia).
CREATE TABLE IF NOT EXISTS Preferencias (
    IDAccount BIGINT NOT NULL,
    Codigo VARCHAR(50) NOT NULL,
    Valor VARCHAR(250) NULL,
    PRIMARY KEY (IDAccount, Codigo)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

-- Separadores (tabs) de um processo de workflow, por ordem.
CREATE TABLE IF NOT EXISTS ProcessoTabs (
    IDProcesso INT NOT NULL,
    IDTab INT NOT NULL,
    Nome VARCHAR(100) NOT NULL,
    Controlo VARCHAR(255) NULL,
    IDAccount BIGINT NULL,
    DataRegisto DATETIME NOT NULL,
    PRIMARY KEY (IDProcesso, IDTab)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4 COLLATE=utf8mb4_unicode_ci;

UPDATE DocumentosIdentificacao SET Abrev = ELT(IDDI, 'BI', 'CC', 'PAS', 'AR') WHERE Abrev IS NULL AND IDDI BETWEEN 1 AND 4;
INSERT IGNORE INTO TiposMoeda (IDTipoMoeda, Descricao, Simbolo) VALUES (1, 'Euro', '€'), (2, 'Dólar dos EUA', 'US$'), (3, 'Libra esterlina', '£');
INSERT IGNORE INTO DropDowns (TipoDados, ID, Texto, IDPai) VALUES (6, 2, '11604', NULL);
INSERT IGNORE INTO AdminEmpresa (IDEmpresa, Empresa, Morada, Contacto) VALUES (2, 'ICNF - Serviços Centrais', 'Av. da República, 16, Lisboa', NULL);
INSERT INTO TabelaPrecos (Descricao, DataEntradaVigor, EpocaVenatoria, IDProduto, IDTipoExame, IDTipoProva, IDModalidadeTipoServ, ValorUnitarioVenda, ValorUnitarioCusto, PercVendaCusto)
SELECT 'Inscrição em exame - prova teórica', '2024-01-01', '2024/2025', 1, 11, 1, 1, 50.00, 20.00, 150.00 FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM TabelaPrecos) UNION ALL
SELECT 'Inscrição em exame - prova prática', '2024-01-01', '2024/2025', 1, 11, 2, 1, 60.00, 25.00, 140.00 FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM TabelaPrecos);
INSERT IGNORE INTO AutoEmailMensagem (Codigo, Assunto, Mensagem, MensagemHTML, IsHtml) VALUES
    ('RegistoCandidato', 'Registo no Portal Inscrições', 'Para finalizar o registo siga a ligação: {link}', '<p>Para finalizar o registo siga a <a href="{link}">ligação</a>.</p>', 1),
    ('ResetPassword', 'Pedido de nova password', 'Para definir uma nova password siga a ligação: {link}', NULL, 0),
    ('ConvocatoriaExame', 'Convocatória para exame', 'Está convocado para o exame de {data} em {local}.', NULL, 0);
UPDATE AdminParameter SET AllowChange = 1, Descricao = 'Prioridade dos pedidos novos' WHERE CodParameter = 'PrioridadeDefault' AND Descricao IS NULL;
INSERT INTO AdminParameter (CodParameter, ParameterValue, IDApplication, Descricao, AllowChange)
SELECT 'EmailSuporte', 'suporte@localhost', 1, 'E-mail de apoio mostrado aos candidatos', 1 FROM DUAL
WHERE NOT EXISTS (SELECT 1 FROM AdminParameter WHERE CodParameter = 'EmailSuporte');
