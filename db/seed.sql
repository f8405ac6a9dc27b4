-- BookingWeb seed: one client (GID DEMO, used in URLs), its identified admin user who is also the
-- manager (mobile 13800000001, password admin123), and a few rows in each INFO_/CODE_ table.
-- The client's URL (dispatch back office), SMTP fields and the yards' logins point at the stubs.
SET NAMES utf8mb4;

INSERT INTO SYS_CLIENT (GID, NAME, CODE, URL, BANK_NAME_RMB, BANK_ACCOUNT_RMB, BANK_NAME_USD, BANK_ACCOUNT_USD, ADDRESS, TEL, REMARK, EMAIL, SMTP_SERVER, SMTP_PORT, SMTP_SSL, MAIL_ACCOUNT, MAIL_PASSWORD) VALUES
('DEMO', '演示货代', 'DM', 'http://127.0.0.1:15001', '中国银行青岛分行', '6216 0000 1111 2222', 'Bank of China Qingdao Branch', '8888 0000 3333 4444', '青岛市市南区香港中路1号', '0532-80000000', '', 'booking@demo.local', '127.0.0.1', 2525, 0, 'booking@demo.local', 'mailpass');

INSERT INTO SYS_USER (GID, CLIENT_ID, NAME, TEL, MOBILE, PASSWORD, EMAIL, COMPANY_NAME, COMPANY_SHORT_NAME, COMPANY_CODE, ADDRESS, IDENTIFICATION_STATE, IS_ADMIN, REG_TIME, PIC_PATH, REMARK, PARENT_ID, STATUS, INFO_CLIENT) VALUES
('U-ADMIN-0001', 'DEMO', '张经理', '0532-81111111', '13800000001', 'admin123', 'admin@shipper.local', '青岛示例进出口有限公司', '示例进出口', '91370200MA3C000001', '青岛市崂山区海尔路1号', 'Indentified', 1, '2026-01-05 09:00:00', NULL, '', NULL, 'Active', 'SHIPCO');

INSERT INTO INFO_YARD (GID, CODENAME, SHORTNAME, DESCRIPTION, YARDCODE, LOGINNAME, PASSWORD) VALUES
('Y1', 'qdyd', '青岛港堆场', 'Qingdao port yard', 'QDYD', 'yarduser', 'yardpass'),
('Y2', 'dgyd', '东港堆场', 'East yard', 'DGYD', 'eastuser', 'eastpass'),
('Y3', 'xyd', '新堆场', 'New yard, no code yet', NULL, NULL, NULL);

INSERT INTO INFO_CARRIER (GID, CODENAME, SHORTNAME, DESCRIPTION, NAME, ENAME, ADDR, EMAIL, WEB, TEL) VALUES
('C1', 'cosco', 'COSCO', '', '中远海运集装箱运输有限公司', 'COSCO SHIPPING LINES', '', '', '', ''),
('C2', 'maersk', 'MAERSK', '', '马士基航运', 'MAERSK LINE', '', '', '', ''),
('C3', 'msc', 'MSC', '', '地中海航运', 'MEDITERRANEAN SHIPPING COMPANY', '', '', '', '');

INSERT INTO CODE_LOADPORT (PORTID, PORT, CNAME, EDICODE) VALUES
('LP1', 'QINGDAO', '青岛', 'CNTAO'),
('LP2', 'SHANGHAI', '上海', 'CNSHA');

INSERT INTO CODE_DISPORT (PORTID, PORT, CNAME, COUNTRY, CHAU, `EXPLAIN`, PORTTYPE, COUNTRYID, LANEGID, EDICODE) VALUES
('DP1', 'ROTTERDAM', '鹿特丹', 'NETHERLANDS', 'EUROPE', '', '', 'NL', '', 'NLRTM'),
('DP2', 'LOS ANGELES', '洛杉矶', 'UNITED STATES', 'AMERICA', '', '', 'US', '', 'USLAX'),
('DP3', 'SINGAPORE', '新加坡', 'SINGAPORE', 'ASIA', '', '', 'SG', '', 'SGSIN');

INSERT INTO CODE_ISSUTYPE (GID, BLTYPE) VALUES
('IT1', 'ORIGINAL'), ('IT2', 'TELEX RELEASE'), ('IT3', 'SEAWAY BILL');

INSERT INTO CODE_FRT (FEID, FRT, FRTCNAME, EDICODE) VALUES
('F1', 'FREIGHT PREPAID', '运费预付', 'P'),
('F2', 'FREIGHT COLLECT', '运费到付', 'C');

INSERT INTO CODE_PACKAGE (GID, PKGS, CEXPLAIN, EDICODE) VALUES
('P1', 'CARTONS', '纸箱', 'CT'), ('P2', 'PALLETS', '托盘', 'PL'), ('P3', 'BAGS', '袋', 'BG');

INSERT INTO CODE_SERVICE (GID, SERVICE) VALUES
('S1', 'CY-CY'), ('S2', 'CY-DOOR'), ('S3', 'DOOR-CY');

INSERT INTO CODE_VESSEL (VSID, VESSEL, CNAME, CARRIER, EDICODE) VALUES
('V1', 'COSCO SHIPPING ARIES', '中远海运白羊座', 'COSCO', ''),
('V2', 'MAERSK EDINBURGH', '马士基爱丁堡', 'MAERSK', ''),
('V3', 'MSC OSCAR', '地中海奥斯卡', 'MSC', '');

INSERT INTO CODE_CTN (CTNID, CTNSIZE, CTNTYPE, CTN, EDICODE, CTNWEIGHT, EEXPLAIN, CEXPLAIN, AFRCODE, TEU, DLIKGS) VALUES
('CT1', '20', 'GP', '20GP', '22G1', 2200, '20 GENERAL PURPOSE', '20尺普柜', '', 1, NULL),
('CT2', '40', 'GP', '40GP', '42G1', 3700, '40 GENERAL PURPOSE', '40尺普柜', '', 2, NULL),
('CT3', '40', 'HQ', '40HQ', '45G1', 3900, '40 HIGH CUBE', '40尺高柜', '', 2, NULL),
('CT4', '45', 'HQ', '45HQ', 'L5G1', 4800, '45 HIGH CUBE', '45尺高柜', '', 2, NULL);
