#!/usr/bin/env python3
"""Writes the blank placeholder images the shipped XMLToPDA.xml needs (no art exists):
btn.png (a button's Img, light grey) and btn_on.png (its Img2, light green), 100x40 like the
buttons. RGBA: Mono's libgdiplus draws no 24-bit RGB PNG. Run from anywhere: python3 images/make_images.py"""
import os, struct, zlib

def png(w, h, rgb):
    raw = b''.join(b'\x00' + bytes(rgb + (255,)) * w for _ in range(h))
    def chunk(t, d):
        return struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d) & 0xffffffff)
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 6, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(raw, 9)) + chunk(b'IEND', b''))

here = os.path.dirname(os.path.abspath(__file__))
for name, rgb in (('btn.png', (211, 211, 211)), ('btn_on.png', (144, 238, 144))):
    with open(os.path.join(here, name), 'wb') as f:
        f.write(png(100, 40, rgb))
