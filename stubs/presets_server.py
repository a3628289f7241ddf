#!/usr/bin/env python3
# Stand-in for the presets server behind http://presets.example/servlet/UpdatePresets, the maker's,
# which can't be had here. It listens on 127.0.0.1 only; the program reaches it as its proxy.
# Usage: stubs/presets_server.py PORT PRESETS_FILE
# - /servlet/UpdatePresets?date=N with N older than the file's root date: 200 and the file;
# - N not older: nothing is sent and the request stays open, so the client's timeout ends it;
# - any other path: 404.
import sys
import threading
import xml.etree.ElementTree as ElementTree
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit


class UpdatePresets(BaseHTTPRequestHandler):
    def do_GET(self):
        # Through a proxy the request line holds the whole URL, so only its path and query count.
        url = urlsplit(self.path)
        if url.path != "/servlet/UpdatePresets":
            self.send_error(404)
            return
        with open(sys.argv[2], "rb") as presets:
            data = presets.read()
        if int(parse_qs(url.query)["date"][0]) < int(ElementTree.fromstring(data).get("date")):
            self.send_response(200)
            self.send_header("Content-Type", "text/xml")
            self.send_header("Content-Length", str(len(data)))
            self.end_headers()
            self.wfile.write(data)
        else:
            threading.Event().wait()


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), UpdatePresets).serve_forever()
