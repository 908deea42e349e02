#!/usr/bin/env python3
"""A plain stand-in for SQL Server, not the real server: it speaks just enough TDS for
System.Data.SqlClient to log in and run a SQL batch. Each query runs on one in-memory SQLite
database; the columns and rows that SQLite returns come back as NVARCHAR (NULL as NULL), and a
SQLite error comes back as a SQL error. Usage: python3 sqlserver.py PORT (listens on 127.0.0.1)."""
import socketserver
import sqlite3
import struct
import sys
import threading

DB = sqlite3.connect(":memory:", check_same_thread=False)
LOCK = threading.Lock()
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])


def b_varchar(text):
    return bytes([len(text)]) + text.encode("utf-16-le")


def us_varchar(text):
    return struct.pack("<H", len(text)) + text.encode("utf-16-le")


def done(status=0, rows=0):
    return struct.pack("<BHHQ", 0xFD, status, 0, rows)


def prelogin():
    # VERSION, ENCRYPTION (2: not supported), INSTOPT, THREADID and MARS, then the terminator.
    values = [(0, bytes([15, 0, 0x07, 0xD0, 0, 0])), (1, b"\x02"), (2, b"\x00"), (3, b"\x00" * 4), (4, b"\x00")]
    offset = 5 * len(values) + 1
    head, body = b"", b""
    for option, data in values:
        head += struct.pack(">BHH", option, offset + len(body), len(data))
        body += data
    return head + b"\xff" + body


def loginack():
    data = b"\x01" + bytes([0x74, 0x00, 0x00, 0x04]) + b_varchar("sqlserver.py") + bytes([15, 0, 0x07, 0xD0])
    return struct.pack("<BH", 0xAD, len(data)) + data + done()


def error(message):
    data = struct.pack("<iBB", 50000, 1, 16) + us_varchar(message) + b_varchar("sqlserver.py") + b_varchar("") + struct.pack("<i", 1)
    return struct.pack("<BH", 0xAA, len(data)) + data + done(0x0002)


def batch(payload):
    # ALL_HEADERS comes first; its total length is its own first DWORD.
    query = payload[struct.unpack("<I", payload[:4])[0]:].decode("utf-16-le")
    try:
        with LOCK:
            cursor = DB.execute(query)
            rows = cursor.fetchall()
            DB.commit()
    except sqlite3.Error as e:
        return error(str(e))
    if cursor.description is None:
        return done(0x0010, max(cursor.rowcount, 0))
    out = struct.pack("<BH", 0x81, len(cursor.description))
    for column in cursor.description:
        out += struct.pack("<IHBH", 0, 0x0001, 0xE7, 8000) + COLLATION + b_varchar(column[0])
    for row in rows:
        out += b"\xd1"
        for value in row:
            if value is None:
                out += b"\xff\xff"
            else:
                text = str(value).encode("utf-16-le")
                out += struct.pack("<H", len(text)) + text
    return out + done(0x0010, len(rows))


class Handler(socketserver.BaseRequestHandler):
    def read(self, count):
        data = b""
        while len(data) < count:
            chunk = self.request.recv(count - len(data))
            if not chunk:
                raise EOFError
            data += chunk
        return data

    def send(self, payload):
        # Split into packets of at most 4096 bytes, the last one marked end of message.
        size = 4096 - 8
        parts = [payload[i:i + size] for i in range(0, len(payload), size)] or [b""]
        for number, part in enumerate(parts):
            last = number == len(parts) - 1
            self.request.sendall(struct.pack(">BBHHBB", 0x04, 1 if last else 0, len(part) + 8, 0, number + 1, 0) + part)

    def handle(self):
        try:
            while True:
                kind, status, payload = None, 0, b""
                while not status & 0x01:
                    kind, status, length = struct.unpack(">BBH4x", self.read(8))
                    payload += self.read(length - 8)
                if kind == 0x12:
                    self.send(prelogin())
                elif kind == 0x10:
                    self.send(loginack())
                elif kind == 0x01:
                    self.send(batch(payload))
                else:
                    self.send(error("unsupported request type %d" % kind))
        except (EOFError, ConnectionError):
            pass


if __name__ == "__main__":
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    with socketserver.ThreadingTCPServer(("127.0.0.1", int(sys.argv[1])), Handler) as server:
        server.serve_forever()
