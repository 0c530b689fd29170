#!/usr/bin/env python3
"""Tiny local server for the HttpEx example: serves the files of the current folder (a folder
asked for without its trailing '/' answers 301) and answers a form POST with its body.
It speaks HTTP/1.1, so a POST sent with 'Expect: 100-continue' gets its '100 Continue'."""
import sys
from http.server import SimpleHTTPRequestHandler, ThreadingHTTPServer


class Handler(SimpleHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def do_POST(self):
        answer = b"posted: " + self.rfile.read(int(self.headers.get("Content-Length", 0)))
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(answer)))
        self.end_headers()
        self.wfile.write(answer)


port = int(sys.argv[1]) if len(sys.argv) > 1 else 8000
ThreadingHTTPServer(("127.0.0.1", port), Handler).serve_forever()
