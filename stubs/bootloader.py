# Stand-in for the device: the PIC's serial bootloader that ObriZo talks to, on one end of a
# socat pseudo-terminal pair. Frames as ObriZo's MakeSendPacket does: 0x55 0x55, data with 0x05
# before any 0x55, 0x04 or 0x05, a checksum that makes the sum zero, 0x04. Answers start with the
# command's code: version (0x00) with two version bytes, erase (0x03), write (0x02) of 256 bytes,
# read (0x01) with the address and the 64 bytes there.
import os, sys

flash = bytearray((i * 7 + 3) & 0xFF for i in range(0x30000))  # an older image
fd = os.open(sys.argv[1], os.O_RDWR | os.O_NOCTTY)


def send(data):
    out = bytearray(b"\x55\x55")
    for b in data + bytes([-sum(data) & 0xFF]):
        if b in (0x55, 0x04, 0x05):
            out.append(0x05)
        out.append(b)
    os.write(fd, out + b"\x04")


def handle(p):
    cmd, addr = p[0], int.from_bytes(p[2:5], "little")
    if cmd == 0x00:
        print("version", flush=True)
        send(bytes([0x00, 0x02, 1, 2]))
    elif cmd == 0x03:
        flash[:] = b"\xff" * len(flash)
        print("erase", flush=True)
        send(bytes([0x03]))
    elif cmd == 0x02:
        for i in range(256):
            flash[addr + i] &= p[5 + i]
        print("write %06X" % addr, flush=True)
        send(bytes([0x02]))
    elif cmd == 0x01:
        print("read %06X" % addr, flush=True)
        send(bytes([0x01, 0x40]) + p[2:5] + flash[addr:addr + 64])


frame, esc = None, False
while True:
    for b in os.read(fd, 4096):
        if esc:
            esc = False
        elif b == 0x55:
            frame = bytearray()
            continue
        elif b == 0x05:
            esc = True
            continue
        elif b == 0x04:
            if frame and sum(frame) & 0xFF == 0:
                handle(frame)
            frame = None
            continue
        if frame is not None:
            frame.append(b)
