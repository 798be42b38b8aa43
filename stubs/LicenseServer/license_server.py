# Stands in for the licence server that BaseController.CheckSn asks (CheckSn_Url in Web.config): it refuses every serial.
import json
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

REFUSED = json.dumps({"Code": 1, "Data": None, "Message": "serial refused"}).encode()


class Refuse(BaseHTTPRequestHandler):
    def answer(self):
        length = int(self.headers.get("Content-Length") or 0)
        self.rfile.read(length)
        self.send_response(200)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(REFUSED)))
        self.end_headers()
        self.wfile.write(REFUSED)

    do_GET = do_POST = answer

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8888
    HTTPServer(("127.0.0.1", port), Refuse).serve_forever()
