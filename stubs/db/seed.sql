-- The rows a job needs to start. The admin's password is CustomEncryption.Encrypt("admin123") under the
-- encryptKey of src/appsettings.json.
INSERT INTO balance_pkg.admin_users (username, password, role, country_code, note, users_created)
VALUES ('admin', '4gCM0RbVHrlJVThr8m5IlQ==', 'ADMIN', '855', 'seed admin', 'seed');
INSERT INTO balance_pkg.admin_function (role, name, link, note) VALUES
  ('ADMIN', 'Company', '/company', 'companies'),
  ('ADMIN', 'Campaign', '/campaign', 'campaigns'),
  ('ADMIN', 'Report', '/report', 'reports');

INSERT INTO api_pkg.err_code (code, display0, display1) VALUES
  ('0', 'Success', 'Succès'),
  ('-1', 'Err unknow', 'Erreur inconnue'),
  ('-2', 'System upgrade', 'Mise à jour du système'),
  ('-3', 'Invalid key', 'Clé invalide'),
  ('2', 'Timeout', 'Délai dépassé'),
  ('3', 'Invalid ticket', 'Ticket invalide'),
  ('4', 'Invalid request', 'Requête invalide'),
  ('20', 'Wallet does not exist', 'Le portefeuille n''existe pas'),
  ('21', 'Wallet is not active', 'Le portefeuille n''est pas actif'),
  ('23', 'Post-paid subscribers cannot play on this channel', 'Les abonnés post-payés ne peuvent pas jouer sur ce canal'),
  ('26', 'The number is blacklisted', 'Le numéro est sur liste noire'),
  ('35', 'Token is invalid or expired', 'Jeton invalide ou expiré'),
  ('38', 'The promotion code is already used', 'Le code promotion est déjà utilisé'),
  ('39', 'The promotion code is invalid', 'Le code promotion est invalide'),
  ('40', 'The promotion code is not active', 'Le code promotion n''est pas actif'),
  ('41', 'The request has expired', 'La requête a expiré'),
  ('42', 'The ticket is already bought', 'Le ticket est déjà acheté');

INSERT INTO balance_pkg.short_code (name, type) VALUES ('1515', '1'), ('1516', '1'), ('9090', '2');

-- the codes the MPS purchase actions answer
INSERT INTO api_pkg.err_code (code, display0, display1) VALUES
  ('100', 'OTP sent, send the request again with the OTP and the requestID', 'OTP envoyé, renvoyez la requête avec l''OTP et le requestID'),
  ('-10', 'System error', 'Erreur système'),
  ('-12', 'Not enough money', 'Solde insuffisant'),
  ('-13', 'Invalid OTP code', 'Code OTP invalide'),
  ('-14', 'Incorrect or expired OTP code', 'Code OTP incorrect ou expiré'),
  ('-15', 'Confirm OTP via USSD timed out', 'Confirmation OTP par USSD expirée'),
  ('8001', 'Wrong or expired OTP code', 'Code OTP erroné ou expiré');

-- the gateway's charge answers
INSERT INTO api_pkg.err_code (code, display0, display1) VALUES
  ('401', 'Not enough money', 'Solde insuffisant');
