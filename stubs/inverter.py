#!/usr/bin/env python3
"""Stand-in for the Victron inverter/charger on the panel's Victron serial port (CVictron).

It runs on one end of a pseudo-terminal pair made by socat; the panel opens the other end
through a symlink COMn beside the exe. Frames on the wire (both ways) are
    LEN 0xFF ... CHK      LEN + 2 bytes in all, CHK making the sum of all bytes 0 mod 256
except the DC frame, which starts 0x0F 0x20 (17 bytes).
It answers what CVictron sends:
  - LED status request 02 FF 4C B3 -> LED frame 05 FF 4C ON BLINK 00 CHK, then a DC frame
    0F 20 00 00 00 00 00 VOLT(2) USED(3) CHARGER(3) 00 CHK (17 bytes; little endian, hundredths);
  - set-state frame 07 FF 53 STATE SHORE MAX 01 01|16 CHK -> printed as one line
    "SET state=S shore=B max=M end=01" (end=16 is the frame Stop sends before closing).
Lines on stdin set what it answers:
  led ON BLINK       the two LED bit masks (bit 0 mains, 1 absorption, 2 bulk, 3 float,
                     4 inverter, 5 overload, 6 low battery, 7 temperature); 0x.., 0b.. or decimal
  dc VOLT USED CHG   DC voltage and the two currents, e.g. "dc 13.6 4.25 1.5"
  mute / unmute      stop / resume answering (the panel then sees no LED frames)
  raw HEX...         send these bytes as they are, e.g. "raw 05 FF 4C 01 00 00 AF"
The stand-in ends (and with it the socat pair) when its input ends (Ctrl-D) or on a signal.
Usage: python3 inverter.py LINK   e.g. python3 stubs/inverter.py bin/Debug/net48/COM5
LINK is the path the panel opens; socat makes the pty pair, LINK -> the panel's end.
"""
import os
import select
import signal
import subprocess
import sys
import tempfile
import time

STATES = {1: "CHARGE_ONLY", 2: "INVERTER_ONLY", 3: "ON", 4: "OFF"}


def chk(frame):
    return (256 - sum(frame) % 256) % 256


def with_chk(frame):
    return bytes(frame + [chk(frame)])


def led_frame(on, blink):
    return with_chk([0x05, 0xFF, 0x4C, on & 0xFF, blink & 0xFF, 0x00])


def dc_frame(volt, used, charger):
    v = int(round(volt * 100)) & 0xFFFF
    u = int(round(used * 100)) & 0xFFFFFF
    c = int(round(charger * 100)) & 0xFFFFFF
    body = [0x0F, 0x20, 0, 0, 0, 0, 0, v & 0xFF, v >> 8,
            u & 0xFF, (u >> 8) & 0xFF, u >> 16,
            c & 0xFF, (c >> 8) & 0xFF, c >> 16, 0]
    return with_chk(body)


def say(text):
    sys.stdout.write(text + "\n")
    sys.stdout.flush()


def main():
    serve("inverter", run)


def serve(name, run):
    """Runs run(fd, LINK) on this end of a socat pty pair whose other end is LINK (also for sign.py)."""
    if len(sys.argv) != 2:
        sys.exit("usage: %s.py LINK" % name)
    peer = os.path.join(tempfile.mkdtemp(prefix=name + "-"), name)
    socat = subprocess.Popen(["socat", "pty,raw,echo=0,link=" + os.path.abspath(sys.argv[1]),
                              "pty,raw,echo=0,link=" + peer])
    signal.signal(signal.SIGTERM, lambda *a: sys.exit(0))
    try:
        while not os.path.exists(peer) or not os.path.lexists(sys.argv[1]):
            time.sleep(0.05)
        run(os.open(peer, os.O_RDWR | os.O_NOCTTY), sys.argv[1])
    except KeyboardInterrupt:
        pass
    finally:
        socat.terminate()
        socat.wait()


def read_into(fd, buf):
    """Appends what the panel sent to buf; False once socat's end is gone (also for sign.py)."""
    try:
        data = os.read(fd, 256)
    except OSError:
        data = b""
    buf.extend(data)
    return bool(data)


def run(fd, link):
    led_on, led_blink = 0, 0
    dc = (0.0, 0.0, 0.0)
    muted = False
    buf = bytearray()
    pending = b""
    say("inverter stand-in on " + link)
    while True:
        watch = [fd, 0]
        ready, _, _ = select.select(watch, [], [])
        lines = []
        if 0 in ready:
            got = os.read(0, 1024)
            if not got:
                return
            pending += got
            while b"\n" in pending:
                line, pending = pending.split(b"\n", 1)
                lines.append(line.decode("ascii", "replace"))
        for line in lines:
            words = line.split()
            try:
                if words and words[0] == "led":
                    led_on, led_blink = int(words[1], 0), int(words[2], 0)
                elif words and words[0] == "dc":
                    dc = (float(words[1]), float(words[2]), float(words[3]))
                elif words and words[0] == "mute":
                    muted = True
                elif words and words[0] == "unmute":
                    muted = False
                elif words and words[0] == "raw":
                    os.write(fd, bytes(int(w, 16) for w in words[1:]))
                elif words:
                    say("? led ON BLINK | dc VOLT USED CHG | mute | unmute | raw HEX...")
                    continue
                if words:
                    say("OK " + line.strip())
            except (IndexError, ValueError):
                say("? bad line: " + line.strip())
        if fd in ready:
            if not read_into(fd, buf):
                return      # socat's end is gone
            # A frame is LEN + 2 bytes summing to 0 mod 256; anything else drops one byte.
            while len(buf) >= 3:
                n = buf[0] + 2
                if len(buf) < n:
                    break
                frame = bytes(buf[:n])
                if n < 4 or buf[1] != 0xFF or sum(frame) % 256 != 0:
                    del buf[0]
                    continue
                del buf[:n]
                if frame[2] == 0x4C and not muted:
                    os.write(fd, led_frame(led_on, led_blink) + dc_frame(*dc))
                elif frame[2] == 0x53 and n == 9:
                    say("SET state=%d (%s) shore=%d max=%d end=%02X"
                        % (frame[3], STATES.get(frame[3], "?"), frame[4], frame[5], frame[7]))


if __name__ == "__main__":
    main()
