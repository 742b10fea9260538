# Stand-in for the device: the LPG injection controller (ECU) that Drabetra tunes, on one end of a
# socat pseudo-terminal pair. Every 100 ms it sends the live-data frame that Form1.RX_Byte reads
# (800 rpm, petrol time, fuel, a reducer warming from 40 to 70 C over half a minute, OBD trims, a gas
# pressure of 1.2 bar on LPG). It obeys the fuel command from its next frame, keeps the cell factors
# and the map column it is sent, and clears its OBD trims when told. On LPG the petrol time moves
# half the way each frame toward 3.00 ms * 1.30 / (the factor of the cell of the time it reports),
# as a petrol ECU's lambda loop would.
import os, select, sys, time

fd = os.open(sys.argv[1], os.O_RDWR | os.O_NOCTTY)
fuel, inj, trims, factors, maps = 0, 750.0, [6, 3], [0] * 32, {}
start = next_frame = time.time()
buf = bytearray()


def handle(p):
    global fuel, trims
    if p[0] == 0x0B:
        fuel = p[2]
        print("fuel", "LPG" if fuel == 2 else "petrol", flush=True)
    elif p[0] == 0x0C:
        trims = [0, 0]
        print("OBD trims cleared", flush=True)
    elif p[0] == 0x15:
        factors[p[2]] = p[3]
        print("cell %d factor %.2f" % (p[2], 1 + p[3] * 1.5 / 191), flush=True)
    elif p[0] == 0x1A:
        maps[p[2]] = list(p[3:19])
        print("map column %d:" % p[2], " ".join("%.2f" % (1 + b * 1.5 / 191) for b in maps[p[2]]), flush=True)


while True:
    if select.select([fd], [], [], max(0, next_frame - time.time()))[0]:
        buf += os.read(fd, 4096)
        while len(buf) >= 2 and len(buf) >= buf[1]:
            p, buf = buf[:buf[1]], buf[buf[1]:]
            if sum(p) & 0xFF == 0:
                handle(p)
    if time.time() >= next_frame:
        next_frame += 0.1
        target = 750 * 1.30 / (1 + factors[min(int(inj) // 195, 31)] * 1.5 / 191) if fuel == 2 else 750
        inj += (target - inj) / 2
        temp = 40 + int(30 * min(1, (time.time() - start) / 30))
        frame = bytes([0x01, 13, 800 >> 8, 800 & 0xFF, int(inj) >> 8, int(inj) & 0xFF, fuel, 1, temp + 40,
                       trims[0], trims[1], 60 if fuel == 2 else 0])
        os.write(fd, frame + bytes([-sum(frame) & 0xFF]))
