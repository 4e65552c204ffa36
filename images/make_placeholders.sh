#!/bin/sh
# Blank placeholder images for the counters, products and log windows (ImageMagick).
cd "$(dirname "$0")"
convert -size 40x40 xc:'rgb(200,200,200)' reset.png
convert -size 80x80 xc:'rgb(160,160,160)' chamber_off.png
convert -size 80x80 xc:'rgb(120,220,120)' chamber_on.png
convert -size 80x60 xc:'rgb(180,230,180)' log_start.png
convert -size 80x60 xc:'rgb(230,180,180)' log_stop.png
