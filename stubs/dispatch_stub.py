#!/usr/bin/python3
"""STAND-IN for the forwarder's dispatch back office (the client's URL): an HTTP server on 127.0.0.1
answering GET /dispatch/main/GetSaleOpSeaeList?start=&limit=&condition=... and
GET /dispatch/main/GetFeeList?BSNO=... with JSON {"total": n, "rows": [...]} from its data file,
for the company named inside the UserData header. That header is the JSON the site encrypts with
EncryptHandler: DES-CBC, key = the first 8 characters of the shared key, IV "DC0F8827", PKCS7,
Base64. A header that does not decrypt is refused (403). Uses Debian's python3-pycryptodome.

usage: dispatch_stub.py PORT SHARED_KEY DATA_FILE
"""
import base64
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

from Cryptodome.Cipher import DES
from Cryptodome.Util.Padding import unpad

port, key, data_file = int(sys.argv[1]), sys.argv[2][:8].ljust(8, "\0").encode("ascii"), sys.argv[3]
with open(data_file, encoding="utf-8") as f:
    companies = json.load(f)


def user_data(header):
    cipher = DES.new(key, DES.MODE_CBC, iv=b"DC0F8827")
    return json.loads(unpad(cipher.decrypt(base64.b64decode(header)), 8).decode("utf-8"))


def operations(data, q):
    condition = q.get("condition", "").lower()
    rows = [r for r in data.get("ops", []) if condition in (r["BSNO"] + r["MBLNO"] + r["VESSEL"]).lower()]
    start, limit = int(q.get("start") or 0), int(q.get("limit") or 20)
    return {"total": len(rows), "rows": rows[start:start + limit]}


def fees(data, q):
    rows = data.get("fees", {}).get(q.get("BSNO", ""), [])
    return {"total": len(rows), "rows": rows}


ROUTES = {"/dispatch/main/GetSaleOpSeaeList": operations, "/dispatch/main/GetFeeList": fees}


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        if url.path not in ROUTES:
            self.send_error(404)
            return
        try:
            company = user_data(self.headers.get("UserData", ""))["company"]
        except Exception:
            self.send_error(403, "UserData does not decrypt")
            return
        q = {k: v[0] for k, v in parse_qs(url.query, keep_blank_values=True).items()}
        body = json.dumps(ROUTES[url.path](companies.get(company, {}), q), ensure_ascii=False).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
