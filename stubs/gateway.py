#!/usr/bin/env python3
"""Stand-in for the outside servers the program calls, all on 127.0.0.1 (it can't reach the real ones):
- the MPS charging gateway (TCP 5080): one request line `k=v&k=v...` in, one JSON reply out, then it closes;
- the BCCS SOAP charging gateway that systemApi posts to (HTTP 5081, /bccs);
- the error-message service behind webConfig urlPostGetErrCodeMessage (HTTP 5081, /errCodeMessage), answering from
  the same error-code table as the program (api_pkg.err_code).
Billing answers unpaid, always: an OTP step (otp -1) gets 100 with a requestID, a charge gets 401 (not enough money),
CHECK_WALLET finds no wallet. It keeps no paid state and takes no command that makes it pay."""
import json, os, socketserver, subprocess, threading, uuid
from urllib.parse import unquote
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

HERE = os.path.dirname(os.path.abspath(__file__))
SETTINGS = json.load(open(os.path.join(HERE, "..", "src", "appsettings.json")))["webConfig"]
lock = threading.Lock()
pending = {}      # requestID -> msisdn waiting for its OTP


def mps_answer(req):
    msisdn = req.get("msisdn", "")
    cmd = req.get("cmd", "")
    if cmd == "GET_PACKAGE":
        return {"responseCode": "0", "message": "1", "msisdn": msisdn}
    if cmd == "CHECK_WALLET":
        return {"responseCode": "2", "msisdn": msisdn}
    if cmd == "CHARGE":
        return {"responseCode": "401", "message": "Not enough money", "msisdn": msisdn}
    if req.get("otp", "-1") in ("-1", ""):
        rid = uuid.uuid4().hex
        with lock:
            pending[rid] = msisdn
        return {"responseCode": "100", "message": "OTP sent", "requestID": rid, "msisdn": msisdn}
    rid = req.get("requestId", "-1")
    with lock:
        known = pending.get(rid) == msisdn
    if rid != "-1" and not known:
        return {"responseCode": "416", "message": "Wrong or expired OTP", "requestID": rid, "msisdn": msisdn}
    return {"responseCode": "401", "message": "Not enough money", "requestID": rid, "msisdn": msisdn}


class MpsHandler(socketserver.StreamRequestHandler):
    def handle(self):
        line = self.rfile.readline().decode("utf-8").strip()
        req = {}
        for part in line.split("&"):
            if "=" in part:
                k, v = part.split("=", 1)
                req[k] = unquote(v)
        self.wfile.write(json.dumps(mps_answer(req)).encode("utf-8"))


def err_message(code, language, channel):
    sql = ("SELECT CASE WHEN :'lang' = '1' THEN coalesce(display1, display0) ELSE display0 END FROM api_pkg.err_code "
           "WHERE code = :'code' AND channel IN (:'chan', '-1') ORDER BY (channel = '-1') LIMIT 1;")
    out = subprocess.run(["psql", "-h", "127.0.0.1", "-U", "backend", "-d", "backend", "-tA",
                          "-v", "code=" + code, "-v", "lang=" + language, "-v", "chan=" + channel],
                         input=sql, capture_output=True, text=True, env=dict(os.environ, PGPASSWORD="backend"))
    return out.stdout.strip()


class HttpHandler(BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        if self.path == "/errCodeMessage":
            req = json.loads(body or "{}")
            if req.get("key") != SETTINGS["keyPostGetErrCodeMessage"]:
                self.reply(403, "application/json", json.dumps({"message": ""}))
                return
            msg = err_message(str(req.get("errCode", "")), str(req.get("language", "0")), str(req.get("channel", "-1")))
            self.reply(200, "application/json", json.dumps({"message": msg}))
        elif self.path == "/bccs":
            xml = ("<S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\"><S:Body><gwOperationResponse><Result>"
                   "<error>0</error><description>Success</description><return>%s</return>"
                   "</Result></gwOperationResponse></S:Body></S:Envelope>" % "401|Not enough money")
            self.reply(200, "text/xml", xml)
        else:
            self.reply(404, "text/plain", "not found")

    def reply(self, status, ctype, text):
        data = text.encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    mps = socketserver.ThreadingTCPServer(("127.0.0.1", int(SETTINGS["MPS_PORT"])), MpsHandler)
    threading.Thread(target=mps.serve_forever, daemon=True).start()
    ThreadingHTTPServer(("127.0.0.1", 5081), HttpHandler).serve_forever()
