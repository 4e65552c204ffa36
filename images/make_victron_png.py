#!/usr/bin/env python3
"""Writes the blank placeholder images of the Victron window (window 20 of XMLToPDA.xml):
plain one-colour 30x30 PNGs, since the layout's own art is not part of the sources (Mono's
libgdiplus drew the 100x40 and 30x40 ones made this way as nothing, so all are square)."""
import os
import struct
import zlib

IMAGES = {
    "victron_btn.png": (30, 30, (200, 200, 200)),     # VictronButton, unit in another state
    "victron_btn_on.png": (30, 30, (60, 180, 75)),    # VictronButton, unit in this state
    "victron_led_off.png": (30, 30, (70, 70, 70)),     # VictronLed off
    "victron_led_on.png": (30, 30, (255, 220, 0)),     # VictronLed on
    "victron_minus.png": (30, 30, (150, 150, 230)),    # VictronValueText -
    "victron_plus.png": (30, 30, (230, 150, 150)),     # VictronValueText +
}


def png(w, h, rgb):
    raw = b"".join(b"\x00" + bytes(rgb) * w for _ in range(h))

    def chunk(kind, data):
        return struct.pack(">I", len(data)) + kind + data + struct.pack(">I", zlib.crc32(kind + data) & 0xFFFFFFFF)
    return (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", w, h, 8, 2, 0, 0, 0))
            + chunk(b"IDAT", zlib.compress(raw, 9)) + chunk(b"IEND", b""))


if __name__ == "__main__":
    here = os.path.dirname(os.path.abspath(__file__))
    for name, (w, h, rgb) in IMAGES.items():
        with open(os.path.join(here, name), "wb") as f:
            f.write(png(w, h, rgb))
