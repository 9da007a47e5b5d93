#!/usr/bin/env python3
"""Stand-in for the clipboard helper that pixEditor, ImageLayer and ClipboardTest talk to through trigger
files. It watches their folders (and makes them), answers each trigger, then deletes it:
  trigger.in "ACTION=CLIPBOARD", trigger.txt "HI": the clipboard's image (xclip) saved as clipboard.png
  trigger.in "ACTION=FILE": the chosen paths (--file, as a file chooser gives them), one a line, in trigger.out
  trigger.in "ACTION=STALK": acknowledged
Usage: python3 stubs/clipboard_helper.py [--file PATH]...   (runs until stopped)"""
import os, subprocess, sys, time

DIRS = ["/Users/sampleuser/AI/clipboard", "/Users/bramevik/AI/clipboard"]
FILES = [os.path.abspath(sys.argv[i + 1]) for i in range(1, len(sys.argv) - 1) if sys.argv[i] == "--file"]


def put(path, data):  # written beside, then renamed: the game never reads half a file
    with open(path + ".part", "wb") as f:
        f.write(data)
    os.replace(path + ".part", path)


def answer(folder, name, action):
    if action in ("ACTION=CLIPBOARD", "HI"):
        r = subprocess.run(["xclip", "-selection", "clipboard", "-t", "image/png", "-o"], capture_output=True)
        if r.returncode == 0 and r.stdout:
            put(os.path.join(folder, "clipboard.png"), r.stdout)
        else:
            print("no image on the clipboard", flush=True)
    elif action == "ACTION=FILE":
        put(os.path.join(folder, "trigger.out"), "".join(f + "\n" for f in FILES).encode())
    print(name, action, flush=True)


for d in DIRS:
    os.makedirs(d, exist_ok=True)
print("clipboard helper ready", flush=True)
while True:
    for folder, name in ((DIRS[0], "trigger.in"), (DIRS[1], "trigger.txt")):
        path = os.path.join(folder, name)
        try:
            with open(path) as f:
                action = f.read().strip()
        except FileNotFoundError:
            continue
        if action:  # empty: still being written
            answer(folder, name, action)
            os.remove(path)
    time.sleep(0.02)
