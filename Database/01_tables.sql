-- Tabelas do Portal Inscrições (MariaDB) e os registos de que uma instalação nova precisa.
-- Pode ser carregado mais de uma vez: não apaga nem duplica dados.
CREATE DATABASE IF NOT EXISTS inscricoes CHARACTER SET utf8mb4 COLLATE utf8mb4_unicode_ci;
USE inscricoes;
SET NAMES utf8mb4;

-- ---------------------------------------------------------------------------------------------
-- Segurança LorsaNia (SQL de 003, 004 e 006)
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
    ('Em Construção', '<h3>Em construção</h3><p>Este ecrã ainda não está disponível. Volte à página inicial.</p>');

INSERT IGNORE INTO ValoresDefault (NomeDefault, ValorDefault) VALUES
    ('IDENTIDADEINTERNA', '1'),
    ('TipoDocumentoBI', '1'),
    ('IDPRODUTOINSCRICAO', '1'),
    ('PaisPortugal', '620'),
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
    ('PortugalID', '620'),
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
    -- 12 Paises (código numérico ISO 3166)
    (12, 620, 'Portugal', NULL), (12, 724, 'Espanha', NULL), (12, 250, 'França', NULL), (12, 276, 'Alemanha', NULL),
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
    (20, 620, 'Portuguesa', NULL), (20, 724, 'Espanhola', NULL), (20, 250, 'Francesa', NULL), (20, 76, 'Brasileira', NULL),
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
-- Entidades e divisões administrativas (issue 7)
-- ---------------------------------------------------------------------------------------------
-- fim da secção 07

-- ---------------------------------------------------------------------------------------------
-- Exames, planos, sessões, inscrições, ordens de pagamento, produtos e taxas (issue 9)
-- ---------------------------------------------------------------------------------------------
-- fim da secção 09

-- ---------------------------------------------------------------------------------------------
-- Fases, épocas, chamadas, júris, regras de permissão e resultados (issue 10)
-- ---------------------------------------------------------------------------------------------
-- fim da secção 10

-- ---------------------------------------------------------------------------------------------
-- Requerimentos, documentos, motivos, cartas de caçador e caixa de saída de mails (issue 8)
-- ---------------------------------------------------------------------------------------------
-- fim da secção 08

-- ---------------------------------------------------------------------------------------------
-- Workflow: processos, passos, transições, acções, condições, pedidos e tickets (issue 11)
-- ---------------------------------------------------------------------------------------------
-- fim da secção 11

-- ---------------------------------------------------------------------------------------------
-- Backoffice: grupos, filas, séries, agências, postos, núcleos, centros de custo (issue 12)
-- ---------------------------------------------------------------------------------------------
-- fim da secção 12

-- ---------------------------------------------------------------------------------------------
-- Navegação, acessos, áreas, autos de infracção e seguradoras (issue 13)
-- ---------------------------------------------------------------------------------------------
-- fim da secção 13

-- ---------------------------------------------------------------------------------------------
-- Tabelas de referência, modelos de mail automático e preferências (issue 14)
-- ---------------------------------------------------------------------------------------------
-- fim da secção 14
