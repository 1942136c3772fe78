#!/usr/bin/python3
"""Stand-in for the Talrivo terminal (a device), for running and testing UpgraderPlus here.

ZING on TCP 1827: one request per connection, answered with the command's response code
(command + 0x1000); VERSION_CMD carries the running version as ASCII, WLAN_VERSION_REQ one
status byte, RESET_CMD "reboots" the terminal. FTP on port 21 (pyftpdlib) over a folder
that holds tffs0/. The running version is read from the binary that /tffs0/image names.
"""
import argparse, fnmatch, os, re, socketserver, sys, threading
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

VERSION_CMD, RESET_CMD, WLAN_VERSION_REQ = 4, 13, 1050
RESPONSE_OFFSET = 0x1000


def log(text):
    print(text, flush=True)


def running_version(root):
    """The version of the binary that tffs0/image names: thip2m_2_30_30_1.bin -> 2.30.30.1."""
    with open(os.path.join(root, "tffs0", "image")) as image:
        match = re.search(r"thip2m_(.+)\.bin", image.read())
    return match.group(1).replace("_", ".") if match else "0.0.0.0"


def seed(root, version):
    binary = "thip2m_%s.bin" % version.replace(".", "_")
    os.makedirs(os.path.join(root, "tffs0", "bin"))
    with open(os.path.join(root, "tffs0", "bin", binary), "wb") as f:
        f.write(b"TALRIVO " + binary.encode() + b"\n" + os.urandom(64 * 1024))
    with open(os.path.join(root, "tffs0", "image"), "w") as f:
        f.write("/tffs0/bin/" + binary)


class Terminal:
    def __init__(self, root, wlan_status):
        self.root, self.wlan_status = root, wlan_status
        self.version = running_version(root)

    def answer(self, request):
        command = request[2] * 256 + request[3]
        payload = b""
        if command == VERSION_CMD:
            payload = self.version.encode("ascii")
        elif command == WLAN_VERSION_REQ:
            payload = bytes([self.wlan_status])
        elif command == RESET_CMD:
            self.version = running_version(self.root)
            log("reset: running %s" % self.version)
        log("ZING request %d, answer %d %r" % (command, command + RESPONSE_OFFSET, payload))
        return b"\0\0" + (command + RESPONSE_OFFSET).to_bytes(2, "big") + payload


class ZingHandler(socketserver.BaseRequestHandler):
    def handle(self):
        request = self.request.recv(255)
        if len(request) >= 4:
            self.request.sendall(self.server.terminal.answer(request))


class TerminalFtpHandler(FTPHandler):
    def ftp_NLST(self, path):
        """A wildcard in the last part of the path is matched, as the terminal's server does."""
        folder, pattern = os.path.split(path)
        if not any(c in pattern for c in "*?["):
            return FTPHandler.ftp_NLST(self, path)
        names = sorted(fnmatch.filter(os.listdir(folder), pattern))
        self.push_dtp_data("".join(n + "\r\n" for n in names).encode(), cmd="NLST")


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--root", default="terminal", help="folder that holds tffs0/")
    parser.add_argument("--version", default="2.30.30.1", help="version seeded into a folder without tffs0/")
    parser.add_argument("--wlan-status", type=int, default=0, help="EnumWlanVersionReadStatus answered (0: READ_SUCCESS)")
    parser.add_argument("--host", default="127.0.0.1")
    parser.add_argument("--user", default="talrivo")
    parser.add_argument("--password", default="talrivo")
    args = parser.parse_args()

    root = os.path.abspath(args.root)
    if not os.path.isdir(os.path.join(root, "tffs0")):
        seed(root, args.version)
    terminal = Terminal(root, args.wlan_status)

    socketserver.ThreadingTCPServer.allow_reuse_address = True
    zing = socketserver.ThreadingTCPServer((args.host, 1827), ZingHandler)
    zing.terminal = terminal
    threading.Thread(target=zing.serve_forever, daemon=True).start()

    authorizer = DummyAuthorizer()
    authorizer.add_user(args.user, args.password, root, perm="elradfmwMT")
    TerminalFtpHandler.authorizer = authorizer
    ftp = FTPServer((args.host, 21), TerminalFtpHandler)
    log("Talrivo terminal stand-in on %s: ZING 1827, FTP 21, running %s, root %s" % (args.host, terminal.version, root))
    ftp.serve_forever()


if __name__ == "__main__":
    sys.exit(main())
