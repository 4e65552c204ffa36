#!/usr/bin/env python3
"""Stand-in for the Evnetor sign: the code sign that CEvnetor drives on the panel's COM1
(2400 baud, XOn/XOff; a pty has no line speed).

It runs on one end of a pseudo-terminal pair made by socat; the panel opens the other end
through the symlink it is given (COM1 beside the exe). The codes are CEvnetor's own tables:
    code  frame CEvnetor sends       the sign's answer
    1     127 127 127 127 127        five times 127
    2     191 191 191 191  63        five times  63
    ...   (FRAMES below: four times the first byte, then the second; the answer is five
          times the second byte, which CEvnetor recognises as the code)
Every whole frame makes the sign show that code ("SHOW n" is printed when the shown code
changes) and answer with the code's pattern. Bytes that start no frame (e.g. the zero frames
CEvnetor sends before any code is asked) are dropped one at a time.
Lines on stdin:
    N          (1..12) the sign shows code N, as if changed at the sign, and answers with it
    x HEX      send these bytes as they are, e.g. "x 7f7f7f7f" (four bytes: no code yet)
Usage: python3 sign.py LINK   e.g. python3 stubs/sign.py bin/Debug/net48/COM1
It keeps running when its input ends; Ctrl-C or SIGTERM end it and its socat pair (LINK goes).
"""
import os
import select

import inverter     # its pty pair, start-up, device reads and say

FRAMES = {1: (127, 127), 2: (191, 63), 3: (126, 126), 4: (223, 31), 5: (125, 125), 6: (190, 62),
          7: (124, 124), 8: (239, 15), 9: (123, 123), 10: (189, 61), 11: (122, 122), 12: (222, 30)}
CODE = {bytes([a] * 4 + [b]): c for c, (a, b) in FRAMES.items()}


def codes(buf):
    """The codes of the whole frames at the front of buf; keeps the start of an unfinished one."""
    found = []
    while buf:
        head = bytes(buf[:5])
        if head in CODE:
            found.append(CODE[head])
            del buf[:5]
        elif len(head) < 5 and any(f.startswith(head) for f in CODE):
            break
        else:
            del buf[0]
    return found


def run(fd, link):
    shown = 0
    buf = bytearray()
    pending = b""
    inputs = [fd, 0]
    inverter.say("sign stand-in on " + link)
    while True:
        ready, _, _ = select.select(inputs, [], [])
        if 0 in ready:
            got = os.read(0, 1024)
            if not got:
                inputs.remove(0)
            pending += got
            while b"\n" in pending:
                line, pending = pending.split(b"\n", 1)
                words = line.decode("ascii", "replace").split()
                try:
                    if len(words) == 2 and words[0] == "x":
                        os.write(fd, bytes.fromhex(words[1]))
                    elif len(words) == 1 and int(words[0]) in FRAMES:
                        shown = int(words[0])
                        inverter.say("SHOW %d" % shown)
                        os.write(fd, bytes([FRAMES[shown][1]] * 5))
                    elif words:
                        inverter.say("? N (1..12) | x HEX")
                except ValueError:
                    inverter.say("? N (1..12) | x HEX")
        if fd in ready:
            if not inverter.read_into(fd, buf):
                return      # socat's end is gone
            for code in codes(buf):
                if code != shown:
                    shown = code
                    inverter.say("SHOW %d" % shown)
                os.write(fd, bytes([FRAMES[shown][1]] * 5))


def main():
    inverter.serve("sign", run)


if __name__ == "__main__":
    main()
