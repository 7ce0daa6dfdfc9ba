"""Stand-in for the AlnoVio cloud API, for running and testing the service on this machine.

Serves only the calls that TokenProvider and AlnoVioCloudHelper make, with Python's standard
library, from the data folder cloud-data/ beside it:
  POST api/token                  form username, password -> {token, expires_in, token_type}
  GET  sqs/api/pharconfigsqs      pharmacy-config.json
  POST api/packjobs/alpaca-file   {"ids": [...]} -> zip of the files in packjobs/<id>/, subfolders kept
  POST api/file-transfer/list     FileTransferGetManyRequest -> BaseMultipleResponse
  PUT  api/file-transfer/<name>   form status -> records the status
Every call but api/token needs a token that api/token gave out, in the Authorization header.
File-transfer statuses start from file-transfers.json and are kept in memory.
"""
import argparse
import io
import json
import os
import secrets
import zipfile
from datetime import datetime
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote

parser = argparse.ArgumentParser()
parser.add_argument("--port", type=int, default=5510)
parser.add_argument("--data", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "cloud-data"))
args = parser.parse_args()


def load(name):
    with open(os.path.join(args.data, name), encoding="utf-8") as f:
        return json.load(f)


account = load("account.json")
transfers = load("file-transfers.json")
tokens = set()


class Handler(BaseHTTPRequestHandler):
    def reply(self, status, body, content_type="application/json"):
        if not isinstance(body, bytes):
            body = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def body(self):
        return self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode()

    def form(self):
        return {k: v[0] for k, v in parse_qs(self.body()).items()}

    def signed_in(self):
        if self.headers.get("Authorization", "").split(" ")[-1] in tokens:
            return True
        self.reply(401, {"error": "unauthorized"})
        return False

    def do_GET(self):
        if self.path[1:] != "sqs/api/pharconfigsqs":
            return self.reply(404, {"error": "not found"})
        if self.signed_in():
            self.reply(200, load("pharmacy-config.json"))

    def do_POST(self):
        path = self.path[1:]
        if path == "api/token":
            form = self.form()
            if form.get("username") != account["username"] or form.get("password") != account["password"]:
                return self.reply(400, {"error": "invalid_grant"})
            token = secrets.token_hex(20)
            tokens.add(token)
            return self.reply(200, {"token": token, "expires_in": "3600", "token_type": "bearer"})
        if not self.signed_in():
            return
        if path == "api/packjobs/alpaca-file":
            ids = json.loads(self.body()).get("ids") or []
            buffer = io.BytesIO()
            with zipfile.ZipFile(buffer, "w") as archive:
                for job_id in ids:
                    folder = os.path.join(args.data, "packjobs", os.path.basename(job_id))
                    if not job_id or not os.path.isdir(folder):
                        return self.reply(404, {"error": f"unknown pack job {job_id}"})
                    for base, _, names in sorted(os.walk(folder)):
                        for name in sorted(names):
                            archive.write(os.path.join(base, name), os.path.relpath(os.path.join(base, name), folder))
            return self.reply(200, buffer.getvalue(), "application/zip")
        if path == "api/file-transfer/list":
            request = json.loads(self.body())
            found = [t for t in transfers if t["Status"] in (request.get("Statuses") or [])]
            size = request.get("PageSize") or len(found)
            start = (max(request.get("PageIndex") or 1, 1) - 1) * size
            return self.reply(200, {"IsSuccess": True, "Errors": None, "TotalCount": len(found),
                                    "Data": found[start:start + size]})
        self.reply(404, {"error": "not found"})

    def do_PUT(self):
        path = self.path[1:]
        if not path.startswith("api/file-transfer/"):
            return self.reply(404, {"error": "not found"})
        if not self.signed_in():
            return
        name = unquote(path[len("api/file-transfer/"):])
        status = self.form().get("status", "")
        matches = [t for t in transfers if t["FileName"] == name]
        if not matches:
            return self.reply(404, {"error": f"unknown transfer {name}"})
        if not status.isdigit():
            return self.reply(400, {"error": "status must be a number"})
        for transfer in matches:
            transfer["Status"] = int(status)
            transfer["LastUpdateDate"] = datetime.now().isoformat(timespec="seconds")
        self.reply(200, {"IsSuccess": True, "Errors": None})


print(f"cloud API stand-in on 127.0.0.1:{args.port}", flush=True)
ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()
