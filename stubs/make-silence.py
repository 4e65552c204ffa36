# Makes stubs/silence.wav: a tenth of a second of silence (8 kHz, 16-bit mono), the sound file
# the shipped layout names for its sound jobs (copied beside the exe). Stands in for the
# handheld's .wav files, which are not in the repo.
import os
import wave

w = wave.open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "silence.wav"), "wb")
w.setnchannels(1)
w.setsampwidth(2)
w.setframerate(8000)
w.writeframes(b"\0\0" * 800)
w.close()
