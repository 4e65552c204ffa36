#!/bin/sh
# Runs a command with the host stand-ins of stubs/ in place.
#   usage: stubs/with-stubs.sh EXE_DIR COMMAND [ARGS...]
# EXE_DIR is the folder the build wrote the exe and the native stand-ins to.
# - a virtual X display (xvfb-run) with matchbox-window-manager: without a window manager the
#   form is never activated, so the start page would not open;
# - MONO_IOMAP=all: the code joins paths with backslashes;
# - MONO_WINFORMS_XIM_STYLE=disabled: no X input method (none is needed here); with one, Mono's
#   event loops pass every event through libX11's XFilterEvent, which now and then crashed the
#   test process (SIGSEGV) with its many GUI threads (each program's splash and main form);
# - ALSA_CONFIG_PATH=asoundrc (beside the exe): no sound card here, ALSA's default device is a
#   null sink, so the program's sounds play silently;
# - LD_PRELOAD of winpaths.so (backslash paths for image files), ptyshim.so (serial ports
#   on a pseudo-terminal) and shellopen.so (documents handed to xdg-open), with the stand-in
#   opener stubs/opener/xdg-open first on PATH.
set -e
STUBS_EXE_DIR=$(cd "$1" && pwd)
shift
export STUBS_EXE_DIR
export MONO_IOMAP=all
export MONO_WINFORMS_XIM_STYLE=disabled
export ALSA_CONFIG_PATH="$STUBS_EXE_DIR/asoundrc"
PATH="$(cd "$(dirname "$0")" && pwd)/opener:$PATH"
export PATH
exec xvfb-run -a -s '-screen 0 800x600x24' sh -c '
matchbox-window-manager >/dev/null 2>&1 &
export LD_PRELOAD="$STUBS_EXE_DIR/winpaths.so $STUBS_EXE_DIR/ptyshim.so $STUBS_EXE_DIR/shellopen.so"
"$@"' sh "$@"
