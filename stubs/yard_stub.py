#!/usr/bin/python3
"""STAND-IN for the yard query server: an HTTP server on 127.0.0.1 that takes the form
BookingController.GetYardData posts to /query (webusername, webuserpass, mblno, yardid, ...),
checks that yard's login against its data file and answers the containers the file holds for that
bill of lading: {"status":"1","message":[{CNTRNO, SEALNO, CTNALL, XiangLiang, TAREWEIGHT, KINDPKGS,
CBM, PKGS, KGS}, ...]}, else {"status":"0","message":"<reason>"}.

usage: yard_stub.py PORT DATA_FILE
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs

port, data_file = int(sys.argv[1]), sys.argv[2]
with open(data_file, encoding="utf-8") as f:
    yards = json.load(f)


def answer(form):
    yard = yards.get(form.get("yardid", ""))
    if yard is None:
        return {"status": "0", "message": "unknown yard"}
    if form.get("webusername") != yard["login"] or form.get("webuserpass") != yard["password"]:
        return {"status": "0", "message": "wrong yard login"}
    containers = yard["bills"].get(form.get("mblno", "").upper())
    if not containers:
        return {"status": "0", "message": "no containers for this bill of lading"}
    return {"status": "1", "message": containers}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        if self.path != "/query":
            self.send_error(404)
            return
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8")
        form = {k: v[0] for k, v in parse_qs(body, keep_blank_values=True).items()}
        data = json.dumps(answer(form), ensure_ascii=False).encode("utf-8")
        self.send_response(200)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)


ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
