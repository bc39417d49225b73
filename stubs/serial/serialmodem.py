#!/usr/bin/env python3
"""Serial modem stand-in: the Bell 202 modem on a serial cable, replaced by a pseudo-terminal.

Usage: serialmodem.py PACKET_FILE

Prints the path of the pseudo-terminal's serial end (give it to Data Source -> Custom / More
Info... -> Serial COM Port), then sends the file's bytes through it at 1200-baud pace (8N1, 120
bytes a second) and keeps the line open until it is stopped. Bytes sent before the program
opens the port wait in the terminal's input queue.
"""
import os
import pty
import sys
import time
import tty

BYTES_PER_SECOND = 1200 // 10


def main():
    with open(sys.argv[1], 'rb') as packet_file:
        data = packet_file.read()
    master, slave = pty.openpty()
    tty.setraw(slave)
    print(os.ttyname(slave), flush=True)
    start = time.monotonic()
    for index, value in enumerate(data):
        time.sleep(max(0.0, start + (index + 1) / BYTES_PER_SECOND - time.monotonic()))
        os.write(master, bytes([value]))
    while True:
        time.sleep(60)


if __name__ == '__main__':
    main()
