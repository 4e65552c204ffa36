#!/usr/bin/env python3
"""Writes the blank placeholder images that the controls of the shipped XMLToPDA.xml load.
Plain one-colour RGBA PNGs (libgdiplus under Mono draws no RGB-only PNG)."""
import os, struct, zlib

def png(path, w, h, rgb):
    raw = b"".join(b"\x00" + bytes(rgb + (255,)) * w for _ in range(h))
    def chunk(t, d):
        return struct.pack(">I", len(d)) + t + d + struct.pack(">I", zlib.crc32(t + d) & 0xffffffff)
    with open(path, "wb") as f:
        f.write(b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", w, h, 8, 6, 0, 0, 0))
                + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b""))

here = os.path.dirname(os.path.abspath(__file__))
for name, w, h, rgb in [
    ("button.png", 100, 40, (192, 192, 192)),       # buttons
    ("btn.png", 100, 40, (211, 211, 211)),          # buttons of window 3 (Img)
    ("btn_on.png", 100, 40, (144, 238, 144)),       # ... pressed or latched (Img2)
    ("reset.png", 40, 40, (200, 200, 200)),         # ValueCountReset/ValueTextTime reset
    ("chamber_off.png", 80, 80, (160, 160, 160)),   # Chamber
    ("chamber_on.png", 80, 80, (120, 220, 120)),    # Chamber chosen
    ("log_start.png", 80, 60, (180, 230, 180)),     # IntervalLog
    ("log_stop.png", 80, 60, (230, 180, 180)),      # IntervalLog running
    ("victron_btn.png", 30, 30, (200, 200, 200)),   # VictronButton, unit in another state
    ("victron_btn_on.png", 30, 30, (60, 180, 75)),  # VictronButton, unit in this state
    ("victron_led_off.png", 30, 30, (70, 70, 70)),  # VictronLed off
    ("victron_led_on.png", 30, 30, (255, 220, 0)),  # VictronLed on
    ("victron_minus.png", 30, 30, (150, 150, 230)), # VictronValueText -
    ("victron_plus.png", 30, 30, (230, 150, 150)),  # VictronValueText +
    ("vc_dec.png", 30, 30, (200, 200, 200)),        # ValueTextImage/RemoteValueText/ValueTextTimeMode minus
    ("vc_inc.png", 30, 30, (170, 170, 170)),        # ... plus
    ("vc_bar.png", 200, 30, (0, 160, 0)),           # BarGraph bar
    ("vc_gauge1.png", 150, 150, (255, 255, 255)),   # Gauge background
    ("vc_gauge2.png", 150, 150, (255, 120, 120)),   # Gauge background in alarm
    ("vc_needle.png", 4, 60, (0, 0, 0)),            # Gauge needle (the needle is drawn as a line)
    ("vc_joy.png", 150, 150, (220, 220, 240)),      # JoyStick background
    ("vc_cursor.png", 20, 20, (200, 0, 0)),         # JoyStick marker
]:
    png(os.path.join(here, name), w, h, rgb)
