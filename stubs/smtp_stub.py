#!/usr/bin/python3
"""STAND-IN for the forwarder's mail server (SMTP): listens on 127.0.0.1, offers AUTH PLAIN/LOGIN
without TLS, accepts only the one account and password it is given, and writes each accepted
message as a .eml file into the outbox folder. Built on Debian's python3-aiosmtpd.

usage: smtp_stub.py PORT ACCOUNT PASSWORD OUTBOX_DIR
"""
import os
import sys
import time
import uuid

from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult, LoginPassword

port, account, password, outbox = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
os.makedirs(outbox, exist_ok=True)


def authenticate(server, session, envelope, mechanism, auth_data):
    ok = isinstance(auth_data, LoginPassword) and \
        auth_data.login.decode() == account and auth_data.password.decode() == password
    return AuthResult(success=ok, handled=False)


class Outbox:
    async def handle_DATA(self, server, session, envelope):
        name = os.path.join(outbox, "%d-%s.eml" % (time.time() * 1000, uuid.uuid4().hex[:8]))
        with open(name, "wb") as f:
            f.write(envelope.original_content or envelope.content)
        return "250 OK"


controller = Controller(Outbox(), hostname="127.0.0.1", port=port, authenticator=authenticate,
                        auth_required=True, auth_require_tls=False)
controller.start()
try:
    while True:
        time.sleep(3600)
finally:
    controller.stop()
