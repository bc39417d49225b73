#!/usr/bin/env python3
"""InterMet 3050A stand-in: the receiving system on its serial cable, replaced by a
pseudo-terminal.

Usage: intermet3050a.py PACKET_FILE [SIGNAL_DBM]

Prints the path of the pseudo-terminal's serial end (give it to the 3050A setup dialog), then
answers the framed protocol the program speaks. A request is 0x02 'R' ~'R' '0', the payload
length (low byte first), the payload and the xor of the payload bytes; a reply is 0x02 0x30 0xCF
0x52, length, payload and xor. IRTM=, CRS=, CRSB=, CRCT=, RA= and RF=<Hz> are acknowledged by
echoing them (RF keeps the frequency), RQ? is answered with RQ=<dBm>, and RD? with RD= followed by
the packet-file bytes received since the last RD?, at 1200-baud pace from the first RD? on;
nothing more after the file's end. A frame with a wrong header or checksum gets no reply.
"""
import os
import pty
import sys
import time
import tty

BYTES_PER_SECOND = 1200 // 10
REQUEST_HEADER = bytes([0x02, ord('R'), ~ord('R') & 0xFF, ord('0')])
REPLY_HEADER = bytes([0x02, 0x30, 0xCF, 0x52])
ACKNOWLEDGED = ('IRTM=', 'CRS=', 'CRSB=', 'CRCT=', 'RA=', 'RF=')


def xor_of(data):
    check = 0
    for value in data:
        check ^= value
    return check


def frame(payload):
    return REPLY_HEADER + bytes([len(payload) & 0xFF, len(payload) >> 8]) + payload + bytes([xor_of(payload)])


class Receiver:
    def __init__(self, packet_data, signal_dbm):
        self.packet_data = packet_data
        self.signal_dbm = signal_dbm
        self.frequency_hz = None
        self.sent = 0
        self.first_data_request = None

    def answer(self, command):
        if command.startswith('RF='):
            self.frequency_hz = int(command[3:])
        if command.startswith(ACKNOWLEDGED):
            return command.encode('ascii')
        if command == 'RQ?':
            return ('RQ=%.1f' % self.signal_dbm).encode('ascii')
        if command == 'RD?':
            now = time.monotonic()
            if self.first_data_request is None:
                self.first_data_request = now
            received = min(len(self.packet_data), int((now - self.first_data_request) * BYTES_PER_SECOND))
            data = self.packet_data[self.sent:received]
            self.sent = max(self.sent, received)
            return b'RD=' + data
        return b'?'


def main():
    with open(sys.argv[1], 'rb') as packet_file:
        receiver = Receiver(packet_file.read(), float(sys.argv[2]) if len(sys.argv) > 2 else -85.0)
    master, slave = pty.openpty()
    tty.setraw(slave)
    print(os.ttyname(slave), flush=True)
    buffer = b''
    while True:
        buffer += os.read(master, 4096)
        while len(buffer) >= 6:
            if buffer[:4] != REQUEST_HEADER:
                buffer = buffer[1:]
                continue
            length = buffer[4] | buffer[5] << 8
            if len(buffer) < 6 + length + 1:
                break
            payload = buffer[6:6 + length]
            check = buffer[6 + length]
            buffer = buffer[7 + length:]
            if check == xor_of(payload):
                os.write(master, frame(receiver.answer(payload.decode('ascii', 'replace'))))


if __name__ == '__main__':
    main()
