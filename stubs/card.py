#!/usr/bin/env python3
"""Stand-in for the CanCom card: the device at the other end of the panel's serial link
(ComFunc) and, with --udp, of the CAN stand-in (libutilities.so exchanges the same frames with
it over UDP on 127.0.0.1).

Frames (shared/DESIGN.md): 12 bytes, 0x02, CMD, ID, D1..D8, CHK; CHK makes the sum of all 12
bytes 0 mod 256. A receiver that meets a bad frame drops one byte and scans again.
  'D' ID 1..25   the 8 port values of a node (both ways)
  'P' ID 0       passkey, little endian in D1..D2; the card answers with its own
  'R' ID         the panel asks for a settings block; the card answers with 'S' from its table
  'S' ID         a settings block, D1..D8 signed; from the panel it is stored in the table

Serial: --link PATH makes a pty pair with socat, PATH being the panel's end (e.g. the exe
folder's COM1, the Ini.xml port name), or --port DEV opens a device (the other end of a pty
pair made elsewhere). UDP: --udp binds 127.0.0.1:PORT (PORT from JALNONIA_CAN_PORT, default
47100) and sends to 127.0.0.1:PORT+1, one frame a datagram. Both may run at once.

Every frame the panel sends is printed on a line: "D 3 : 0 200 0 0 0 0 0 0", "P 1234",
"R 105", "S 105 : 1 2 3 4 5 6 7 8". Lines typed on stdin:
  ID PORT VALUE        set a node value (e.g. "3 2 200"); the node is sent at once
  S ID V1 .. V8        set a settings block (e.g. "S 105 1 2 3 4 5 6 7 8")
  P N                  set the card's passkey
  off / on             stop / resume sending node values (a silent card)
  x HEX                send these raw bytes as they are (e.g. a broken frame)
Every node that has been set is sent at least once a second. "READY" is printed when the
links are up.
"""
import argparse
import os
import signal
import socket
import subprocess
import sys
import threading
import time
import tty

STX = 0x02
FRAME = 12

lock = threading.RLock()
nodes = {}        # id -> [8 bytes]
settings = {}     # block id -> [8 signed]
passkey = [0]
sending = [True]
links = []        # functions that send one frame on a link


def make_frame(cmd, ident, data):
    f = bytearray([STX, ord(cmd), ident & 0xFF] + [d & 0xFF for d in data])
    f.append((0x100 - (sum(f) & 0xFF)) & 0xFF)
    return bytes(f)


def frame_ok(f):
    return len(f) == FRAME and f[0] == STX and (sum(f) & 0xFF) == 0


def signed(b):
    return b - 256 if b > 127 else b


def out(line):
    sys.stdout.write(line + "\n")
    sys.stdout.flush()


def handle(f, send):
    """One whole frame from the panel: print it and answer it on the link it came from."""
    cmd, ident, data = chr(f[1]), f[2], list(f[3:11])
    if cmd == 'D':
        out("D %d : %s" % (ident, " ".join(str(d) for d in data)))
    elif cmd == 'P':
        out("P %d" % (data[0] | (data[1] << 8)))
        with lock:
            k = passkey[0]
        send(make_frame('P', 0, [k & 0xFF, (k >> 8) & 0xFF, 0, 0, 0, 0, 0, 0]))
    elif cmd == 'R':
        out("R %d" % ident)
        with lock:
            block = list(settings.get(ident, [0] * 8))
        send(make_frame('S', ident, block))
    elif cmd == 'S':
        block = [signed(d) for d in data]
        out("S %d : %s" % (ident, " ".join(str(v) for v in block)))
        with lock:
            settings[ident] = block
    else:
        out("? %s" % f.hex())


def scan(buf, send):
    """Handles every whole frame at the front of buf; keeps an unfinished one."""
    while buf:
        if buf[0] != STX:
            del buf[0]
            continue
        if len(buf) < FRAME:
            break
        f = bytes(buf[:FRAME])
        if not frame_ok(f):
            del buf[0]
            continue
        del buf[:FRAME]
        handle(f, send)


def send_all(frame):
    for s in list(links):
        try:
            s(frame)
        except OSError:
            pass


def send_node(ident):
    with lock:
        if not sending[0] or ident not in nodes:
            return
        frame = make_frame('D', ident, nodes[ident])
    send_all(frame)


def serial_link(path):
    fd = os.open(path, os.O_RDWR | os.O_NOCTTY)
    tty.setraw(fd)
    wlock = threading.Lock()

    def send(frame):
        with wlock:
            os.write(fd, frame)

    def reader():
        buf = bytearray()
        while True:
            try:
                data = os.read(fd, 256)
            except OSError:
                time.sleep(0.05)
                continue
            if not data:
                time.sleep(0.05)
                continue
            buf.extend(data)
            scan(buf, send)

    threading.Thread(target=reader, daemon=True).start()
    links.append(send)


def udp_link():
    port = int(os.environ.get("JALNONIA_CAN_PORT", "47100"))
    sock = socket.socket(socket.AF_INET, socket.SOCK_DGRAM)
    sock.bind(("127.0.0.1", port))
    peer = ("127.0.0.1", port + 1)

    def send(frame):
        sock.sendto(frame, peer)

    def reader():
        while True:
            try:
                data, _ = sock.recvfrom(64)
            except OSError:
                continue
            # One frame a datagram; the same scan drops anything that is not one.
            scan(bytearray(data), send)

    threading.Thread(target=reader, daemon=True).start()
    links.append(send)


def ticker():
    while True:
        with lock:
            ids = sorted(nodes)
        for i in ids:
            send_node(i)
        time.sleep(1.0)


def command(line):
    w = line.split()
    if not w:
        return
    try:
        if w[0] in ("off", "on"):
            with lock:
                sending[0] = w[0] == "on"
            if sending[0]:
                for i in sorted(nodes):
                    send_node(i)
        elif w[0] == "x" and len(w) == 2:
            send_all(bytes.fromhex(w[1]))
        elif w[0].upper() == "P" and len(w) == 2:
            with lock:
                passkey[0] = int(w[1]) & 0xFFFF
        elif w[0].upper() == "S" and len(w) == 10:
            with lock:
                settings[int(w[1])] = [int(v) for v in w[2:]]
        elif len(w) == 3:
            ident, port, value = int(w[0]), int(w[1]), int(w[2])
            if not (1 <= ident <= 25 and 1 <= port <= 8 and 0 <= value <= 255):
                raise ValueError("node 1..25, port 1..8, value 0..255")
            with lock:
                nodes.setdefault(ident, [0] * 8)[port - 1] = value
            send_node(ident)
        else:
            raise ValueError("unknown command")
    except ValueError as e:
        sys.stderr.write("card: %s: %s\n" % (line.strip(), e))
        sys.stderr.flush()


def main():
    ap = argparse.ArgumentParser(description="CanCom card stand-in")
    ap.add_argument("--link", help="make a socat pty pair; this path is the panel's end (e.g. bin/Debug/net48/COM1)")
    ap.add_argument("--port", help="open this serial device (the card's end of a pty pair)")
    ap.add_argument("--udp", action="store_true", help="also talk to the CAN stand-in over UDP")
    ap.add_argument("--passkey", type=int, default=0, help="the card's passkey (answer to 'P')")
    a = ap.parse_args()
    if not (a.link or a.port or a.udp):
        ap.error("give --link, --port and/or --udp")
    passkey[0] = a.passkey & 0xFFFF

    socat = None

    def stop(*_):
        raise SystemExit(0)
    signal.signal(signal.SIGTERM, stop)
    try:
        if a.link:
            card_end = a.link + ".card"
            for p in (a.link, card_end):
                if os.path.islink(p):
                    os.unlink(p)
            socat = subprocess.Popen(["socat", "pty,raw,echo=0,link=" + card_end,
                                      "pty,raw,echo=0,link=" + a.link])
            for _ in range(100):
                if os.path.exists(card_end) and os.path.exists(a.link):
                    break
                time.sleep(0.05)
            serial_link(card_end)
        if a.port:
            serial_link(a.port)
        if a.udp:
            udp_link()
        threading.Thread(target=ticker, daemon=True).start()
        out("READY")
        for line in sys.stdin:
            command(line)
        # Input ended (e.g. started with </dev/null): keep serving until stopped.
        while True:
            time.sleep(1)
    except KeyboardInterrupt:
        pass
    finally:
        if socat is not None:
            socat.terminate()
            socat.wait()


if __name__ == "__main__":
    main()
