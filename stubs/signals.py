#!/usr/bin/env python3
"""Input files for the device stand-ins: iMet radiosonde bytes and the signals that carry them.

  signals.py packets OUT.bin               one iMet-1 packet of each type (PTU, GPS, XDATA,
                                           PTUX, GPSX), each with its CRC-16
  signals.py imet54 OUT.bin [--revision 2] [--xdata]
                                           one iMet-54 frame (revision 3 unless given): preamble,
                                           four 0x24, then the Hamming(8,4)-coded frame with its
                                           CRC-32; --xdata adds (to revision 3) 320 uncoded xdata
                                           bytes ending in their own CRC-32
  signals.py wav IN.bin OUT.wav            the bytes as Bell 202 AFSK (1200 baud 8N1, mark
                                           1200 Hz = 1, space 2200 Hz = 0), 48 kHz 16-bit mono
  signals.py rtlsdr IN.bin OUT.iq [--bfsk] the bytes frequency-modulated on the carrier, at
                                           2 MS/s as interleaved unsigned 8-bit I/Q
  signals.py sdrplay IN.bin OUT.iq [--bfsk] the same at 500 kS/s as interleaved int16 I/Q

The I/Q files carry AFSK, or with --bfsk 4800-baud 2-FSK (positive deviation = 1) as iMet-54
sends. --lead SECONDS sets the idle line before the bytes (default 1).
"""
import argparse
import math
import random
import struct
import wave

MARK_HZ, SPACE_HZ = 1200.0, 2200.0
AFSK_BAUD, BFSK_BAUD = 1200, 4800
AFSK_DEVIATION_HZ, BFSK_DEVIATION_HZ = 5000.0, 4000.0
TABLE_SIZE = 4096
SINE = [math.sin(2 * math.pi * i / TABLE_SIZE) for i in range(TABLE_SIZE)]
COSINE = [math.cos(2 * math.pi * i / TABLE_SIZE) for i in range(TABLE_SIZE)]
# Receiver noise on the I/Q, 30 dB below the signal, repeated from a fixed table
random.seed(0)
NOISE = [random.gauss(0.0, 0.03) for i in range(8191)]


def crc(data, width, poly, init):
    """Unreflected CRC with no final xor (CRC-16/AUG-CCITT, CRC-32/MPEG-2)."""
    top, mask = 1 << (width - 1), (1 << width) - 1
    register = init
    for value in data:
        register ^= value << (width - 8)
        for _ in range(8):
            register = ((register << 1) ^ poly if register & top else register << 1) & mask
    return register


def imet1_packet(packet_id, fields):
    body = bytes([0x01, packet_id]) + bytes(fields)
    check = crc(body, 16, 0x1021, 0x1D0F)
    return body + bytes([check >> 8, check & 0xFF])


def imet1_packets():
    return (imet1_packet(0x01, range(10, 20))                          # PTU, 14 bytes
            + imet1_packet(0x02, range(30, 44))                        # GPS, 18 bytes
            + imet1_packet(0x03, [5, 1, 2, 3, 4, 5])                   # XDATA, N = 5
            + imet1_packet(0x04, range(50, 66))                        # PTUX, 20 bytes
            + imet1_packet(0x05, range(70, 96)))                       # GPSX, 30 bytes


def hamming84(nibble):
    """The code word of the decoder's parity check matrix: data bits 1, 2, 3 and 5."""
    for word in range(256):
        data = (word >> 1 & 1) << 3 | (word >> 2 & 1) << 2 | (word >> 3 & 1) << 1 | (word >> 5 & 1)
        checks = (word & 0xAA, word & 0x66, word & 0x1E, word)
        if data == nibble and all(bin(check).count('1') % 2 == 0 for check in checks):
            return word
    raise ValueError(nibble)


def imet54_frame(revision, xdata):
    revision |= 0x40 if xdata else 0                                   # bit 6 flags xdata
    decoded = bytearray(range(100, 152))                               # 52 data bytes
    check = crc(bytes([revision]) + decoded, 32, 0x04C11DB7, 0xFFFFFFFF)
    decoded += struct.pack('<I', check)                                # CRC, low byte first
    if revision & 0x3F < 3:
        decoded[52] = (decoded[52] + 1) & 0xFF                         # revisions 1/2 send CRC + 1
    words = [hamming84(nibble) for value in decoded for nibble in (value & 0x0F, value >> 4)]
    coded = bytearray()
    for block in range(0, len(words), 8):                              # 8x8 bit transpose
        code = words[block:block + 8]
        coded += bytes(sum((code[m] >> k & 1) << (7 - m) for m in range(8)) for k in range(8))
    if xdata:
        # The GPS flags (bytes 40 and 41) leave 0x2000 clear: no command frame, uncoded xdata
        payload = bytes(range(256)) + bytes(range(60))
        coded += payload + struct.pack('<I', crc(payload, 32, 0x04C11DB7, 0xFFFFFFFF))
    return bytes([0x00, 0x55] * 8 + [0x24] * 4 + [revision]) + bytes(coded)


def bits_of(data):
    """8N1: start bit 0, data bits LSB first, stop bit 1."""
    for value in data:
        yield 0
        for bit in range(8):
            yield value >> bit & 1
        yield 1


def line_levels(data, baud, rate, lead_seconds):
    """One bit per sample at the given rate, with the idle line (1) before and after."""
    idle = [1] * int(lead_seconds * rate)
    levels = list(idle)
    position = 0.0
    samples_per_bit = rate / baud
    for bit in bits_of(data):
        position += samples_per_bit
        levels.extend([bit] * (int(round(position)) - (len(levels) - len(idle))))
    return levels + [1] * int(0.2 * rate)


def afsk_audio(levels, rate):
    """Continuous-phase tones, one level per sample, as values from -1 to 1."""
    phase = 0.0
    audio = []
    for level in levels:
        phase += (MARK_HZ if level else SPACE_HZ) / rate
        audio.append(SINE[int(phase * TABLE_SIZE) % TABLE_SIZE])
    return audio


def fm_iq(modulation, deviation_hz, rate):
    """Unit-amplitude I/Q whose frequency is deviation * modulation, with receiver noise."""
    phase = 0.0
    step = deviation_hz / rate * TABLE_SIZE
    iq = []
    for n, value in enumerate(modulation):
        phase += step * value
        index = int(phase) % TABLE_SIZE
        iq.append((COSINE[index] + NOISE[2 * n % 8191], SINE[index] + NOISE[(2 * n + 1) % 8191]))
    return iq


def modulated_iq(data, rate, bfsk, lead_seconds):
    if bfsk:
        levels = line_levels(data, BFSK_BAUD, rate, lead_seconds)
        return fm_iq([1 if level else -1 for level in levels], BFSK_DEVIATION_HZ, rate)
    return fm_iq(afsk_audio(line_levels(data, AFSK_BAUD, rate, lead_seconds), rate), AFSK_DEVIATION_HZ, rate)


def main():
    parser = argparse.ArgumentParser(description=__doc__, formatter_class=argparse.RawDescriptionHelpFormatter)
    parser.add_argument('kind', choices=['packets', 'imet54', 'wav', 'rtlsdr', 'sdrplay'])
    parser.add_argument('files', nargs='+')
    parser.add_argument('--bfsk', action='store_true')
    parser.add_argument('--lead', type=float, default=1.0)
    parser.add_argument('--revision', type=int, default=3)
    parser.add_argument('--xdata', action='store_true')
    args = parser.parse_args()

    if args.kind in ('packets', 'imet54'):
        with open(args.files[0], 'wb') as out:
            out.write(imet1_packets() if args.kind == 'packets' else imet54_frame(args.revision, args.xdata))
        return

    with open(args.files[0], 'rb') as source:
        data = source.read()
    if args.kind == 'wav':
        audio = afsk_audio(line_levels(data, AFSK_BAUD, 48000, args.lead), 48000)
        with wave.open(args.files[1], 'wb') as out:
            out.setnchannels(1)
            out.setsampwidth(2)
            out.setframerate(48000)
            out.writeframes(struct.pack('<%dh' % len(audio), *(int(16000 * value) for value in audio)))
    elif args.kind == 'rtlsdr':
        iq = modulated_iq(data, 2000000, args.bfsk, args.lead)
        with open(args.files[1], 'wb') as out:
            out.write(bytes(int(127.5 + 100 * value) for pair in iq for value in pair))
    else:
        iq = modulated_iq(data, 500000, args.bfsk, args.lead)
        with open(args.files[1], 'wb') as out:
            out.write(struct.pack('<%dh' % (2 * len(iq)), *(int(8000 * value) for pair in iq for value in pair)))


if __name__ == '__main__':
    main()
