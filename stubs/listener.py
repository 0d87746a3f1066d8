#!/usr/bin/env python3
"""Stand-in for the program that listens on 127.0.0.1:5764 for what osu_songListener sends.

It serves every connection at once (osu_songListener opens one for each message and
never closes it) and prints each message it receives on its own line: a message ends
when its sender closes or has sent nothing more for a moment.
"""
import socket
import socketserver


class Message(socketserver.BaseRequestHandler):
    def handle(self):
        self.request.settimeout(0.2)
        data = b""
        while True:
            try:
                chunk = self.request.recv(4096)
            except socket.timeout:
                chunk = None
            if chunk:
                data += chunk
                continue
            if data:
                print(data.decode("utf-8", "replace"), flush=True)
                data = b""
            if chunk == b"":
                return


class Listener(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


if __name__ == "__main__":
    Listener(("127.0.0.1", 5764), Message).serve_forever()
