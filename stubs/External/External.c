/*
 * Stand-in for External.dll, the native helper that src/D3DLink.cs loads through kernel32's
 * LoadLibrary/GetProcAddress. The original library is outside code that can't be had; this one is
 * written from its callers (D3DLink.cs and the files that call D3DLink) and does the computation
 * they expect. Built by gcc as an ELF shared object named External.dll (see Makefile).
 *
 * Units and frames, as the callers use them:
 *  - positions: latitude, longitude in radians, altitude in metres; GGD gives metres, GGB radians.
 *  - angles: radians, simulator signs (pitch > 0 nose down, bank > 0 left wing down, heading true
 *    clockwise from north).
 *  - world frame x east, y up, z north; body frame x right, y up, z forward.
 *  - euler vector (þàâôåã used as angles): x pitch, y heading, z bank.
 * Licence: no key is made here. ESI only maps a key pair to an id; VSK and NA refuse every value.
 */
#include <math.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>
#include <fcntl.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))
#define EARTH_RADIUS 6371000.0	/* mean earth radius, metres */

typedef struct { float x, y, z; } Vec;			/* D3DLink's þàâôåã */
typedef struct { float x, y, z, w; } Quat;		/* D3DLink's òèëôêùìãùâ */
typedef struct __attribute__((packed)) {		/* D3DLink.PositionData */
	double latitude, longitude, altitude;
	float pitch, bank, heading;
} Position;
typedef struct __attribute__((packed)) {		/* D3DLink.VectorData */
	float x, y, z;		/* velocity world (m/s) */
	float x2, y2, z2;	/* rotation velocity body (rad/s) */
	float x3, y3, z3;	/* acceleration world (m/s^2) */
} Motion;
typedef struct __attribute__((packed)) {		/* D3DLink.AircraftVariables, the USAV result */
	float pitch, heading, bank;
	float extra_degree_of_freedom, extra_degree_of_freedom2, extra_degree_of_freedom3;	/* velocity world x, y, z */
	float rudder;		/* rotation velocity body y */
	float nose_wheel;	/* acceleration world x */
	float aileron;		/* rotation velocity body z */
	float elevator;		/* rotation velocity body x */
	float flaps;		/* acceleration world y */
	float brakes;		/* acceleration world z */
	int reverser;		/* 0 velocities only, 1 also set the attitude, 2 place the object at the target */
} Result;

/* ---- geometry ---- */

/* great-circle distance in metres between (lon1, lat1) and (lon2, lat2), haversine */
EXPORT double GGD(double lon1, double lat1, double lon2, double lat2)
{
	double a = sin((lat2 - lat1) / 2), b = sin((lon2 - lon1) / 2);
	double h = a * a + cos(lat1) * cos(lat2) * b * b;
	return 2 * EARTH_RADIUS * asin(sqrt(h < 1 ? h : 1));
}

/* initial bearing in radians [0, 2pi) from (lon1, lat1) to (lon2, lat2) */
EXPORT double GGB(double lon1, double lat1, double lon2, double lat2)
{
	double y = sin(lon2 - lon1) * cos(lat2);
	double x = cos(lat1) * sin(lat2) - sin(lat1) * cos(lat2) * cos(lon2 - lon1);
	double b = atan2(y, x);
	return b < 0 ? b + 2 * M_PI : b;
}

static Vec vec(double x, double y, double z) { Vec v = { (float)x, (float)y, (float)z }; return v; }

EXPORT Vec VA(Vec a, Vec b) { return vec(a.x + b.x, a.y + b.y, a.z + b.z); }

/* The attitude (bank b, pitch p, heading h) turns body into world as Ry(h) Rx(p) Rz(b). */
EXPORT Vec VRB(Vec v, float b) { double c = cos(b), s = sin(b); return vec(v.x * c - v.y * s, v.x * s + v.y * c, v.z); }
EXPORT Vec VRP(Vec v, float p) { double c = cos(p), s = sin(p); return vec(v.x, v.y * c - v.z * s, v.y * s + v.z * c); }
EXPORT Vec VRH(Vec v, float h) { double c = cos(h), s = sin(h); return vec(v.x * c + v.z * s, v.y, v.z * c - v.x * s); }

/* body to world */
EXPORT Vec VR(Vec v, float b, float p, float h) { return VRH(VRP(VRB(v, b), p), h); }
/* world to body, the inverse of VR for the same angles */
EXPORT Vec VIR(Vec v, float b, float p, float h) { return VRB(VRP(VRH(v, -h), -p), -b); }

static Quat quat(double x, double y, double z, double w) { Quat q = { (float)x, (float)y, (float)z, (float)w }; return q; }

static Quat qmul(Quat a, Quat b)
{
	return quat(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
		a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
		a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
		a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
}

/* euler (x pitch, y heading, z bank) to quaternion: q(h about y) q(p about x) q(b about z) */
EXPORT Quat ETQ(Vec e)
{
	Quat h = quat(0, sin(e.y / 2), 0, cos(e.y / 2));
	Quat p = quat(sin(e.x / 2), 0, 0, cos(e.x / 2));
	Quat b = quat(0, 0, sin(e.z / 2), cos(e.z / 2));
	return qmul(qmul(h, p), b);
}

/* quaternion to euler (x pitch, y heading in [0, 2pi), z bank) */
EXPORT Vec QTE(Quat q)
{
	double n = sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
	double x = q.x / n, y = q.y / n, z = q.z / n, w = q.w / n;
	double r12 = 2 * (y * z - x * w);
	double p = asin(r12 > 1 ? -1 : r12 < -1 ? 1 : -r12);
	double h = atan2(2 * (x * z + y * w), 1 - 2 * (x * x + y * y));
	double b = atan2(2 * (x * y + z * w), 1 - 2 * (x * x + z * z));
	return vec(p, h < 0 ? h + 2 * M_PI : h, b);
}

/* spherical interpolation from a (t = 0) to b (t = 1) along the shorter arc */
EXPORT Quat QS(Quat a, Quat b, float t)
{
	double d = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w, ka, kb;
	if (d < 0) { d = -d; b = quat(-b.x, -b.y, -b.z, -b.w); }
	if (d > 0.9995) { ka = 1 - t; kb = t; }
	else {
		double th = acos(d), s = sin(th);
		ka = sin((1 - t) * th) / s;
		kb = sin(t * th) / s;
	}
	Quat q = quat(ka * a.x + kb * b.x, ka * a.y + kb * b.y, ka * a.z + kb * b.z, ka * a.w + kb * b.w);
	double n = sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
	return quat(q.x / n, q.y / n, q.z / n, q.w / n);
}

/* ---- smoothing ---- */

#define MAX_EXTRAPOLATION 5.0	/* s: a sample is carried forward at most this long */
#define CORRECTION_TIME 1.0	/* s: a position error is closed over this time */
#define JUMP_DISTANCE 50.0	/* m: a larger error (or 2 s of travel) places the object */
#define BLEND_TIME 0.5		/* s: the attitude turns from the previous sample to the new one */
#define ATTITUDE_ERROR 0.002	/* rad: a larger attitude difference sets the attitude */

static double clamp(double v, double lo, double hi) { return v < lo ? lo : v > hi ? hi : v; }

static double qangle(Quat a, Quat b)
{
	double d = fabs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w);
	return 2 * acos(d > 1 ? 1 : d);
}

/*
 * Update Smoothed Aircraft Variables: steer an object that the simulator moves by velocity towards
 * where the sender's latest sample says it is now.
 *  now      the program's clock
 *  placed   program time the position was last set in the simulator
 *  clock    the object's clock (sender's time base) at 'updated'
 *  sample   sender's time of the latest sample ('target', 'motion')
 *  updated  program time the object's clock was last advanced
 *  current  the position and attitude the object has in the simulator (as last reported by it)
 *  from     attitude of the previous sample (x pitch, y heading, z bank)
 * The velocities returned are world velocities (the caller turns them into body velocities).
 */
EXPORT Result USAV(double now, double placed, double clock, double sample, double updated,
	Position current, Position target, Motion motion, Vec from)
{
	Result r;
	memset(&r, 0, sizeof r);
	double dt = clock + (now - updated) - sample;	/* age of the sample on the sender's clock */
	double t = clamp(dt, -MAX_EXTRAPOLATION, MAX_EXTRAPOLATION);

	/* where the sample puts the object now */
	double east = motion.x * t + 0.5 * motion.x3 * t * t;
	double up = motion.y * t + 0.5 * motion.y3 * t * t;
	double north = motion.z * t + 0.5 * motion.z3 * t * t;
	double lat = target.latitude + north / EARTH_RADIUS;
	double lon = target.longitude + east / (EARTH_RADIUS * cos(target.latitude));
	double alt = target.altitude + up;

	/* error from where the object is in the simulator */
	double dlon = remainder(lon - current.longitude, 2 * M_PI);
	double en = (lat - current.latitude) * EARTH_RADIUS;
	double ee = dlon * EARTH_RADIUS * cos(current.latitude);
	double eu = alt - current.altitude;
	double error = sqrt(en * en + ee * ee + eu * eu);
	double speed = sqrt(motion.x * motion.x + motion.y * motion.y + motion.z * motion.z);

	/* velocities: the sample's, brought to now, plus the share of the error closed per second */
	r.extra_degree_of_freedom = (float)(motion.x + motion.x3 * t + ee / CORRECTION_TIME);
	r.extra_degree_of_freedom2 = (float)(motion.y + motion.y3 * t + eu / CORRECTION_TIME);
	r.extra_degree_of_freedom3 = (float)(motion.z + motion.z3 * t + en / CORRECTION_TIME);
	r.elevator = motion.x2;
	r.rudder = motion.y2;
	r.aileron = motion.z2;
	r.nose_wheel = motion.x3;
	r.flaps = motion.y3;
	r.brakes = motion.z3;

	/* attitude: the sample's turned on by its body rates, reached from the previous sample's */
	Vec te = vec(target.pitch, target.heading, target.bank);
	Quat to = ETQ(te);
	double wx = motion.x2 * t, wy = motion.y2 * t, wz = motion.z2 * t;
	double angle = sqrt(wx * wx + wy * wy + wz * wz);
	if (angle > 1e-9) {
		double s = sin(angle / 2) / angle;
		to = qmul(to, quat(wx * s, wy * s, wz * s, cos(angle / 2)));
	}
	Quat q = QS(ETQ(from), to, (float)clamp((now - updated) / BLEND_TIME, 0, 1));
	Vec e = QTE(q);
	r.pitch = e.x;
	r.heading = e.y;
	r.bank = e.z;

	if (placed <= 0 || error > JUMP_DISTANCE + 2 * speed) {
		r.reverser = 2;
		r.pitch = target.pitch;
		r.heading = target.heading;
		r.bank = target.bank;
	} else if (qangle(q, ETQ(vec(current.pitch, current.heading, current.bank))) > ATTITUDE_ERROR) {
		r.reverser = 1;
	}
	return r;
}

/* ---- ids and addresses ---- */

static uint32_t lastId;

/* a random id, never 0 and never the one given just before */
EXPORT uint32_t UID(void)
{
	uint32_t id = 0;
	int fd = open("/dev/urandom", O_RDONLY);
	while (id == 0 || id == lastId) {
		if (fd < 0 || read(fd, &id, sizeof id) != sizeof id) {
			struct timespec ts;
			clock_gettime(CLOCK_MONOTONIC, &ts);
			id = (uint32_t)(ts.tv_nsec * 2654435761u) ^ (uint32_t)ts.tv_sec ^ (uint32_t)getpid() << 16;
		}
	}
	if (fd >= 0) close(fd);
	return lastId = id;
}

static uint32_t mix(uint32_t x)
{
	x ^= x >> 16; x *= 0x7feb352du;
	x ^= x >> 15; x *= 0x846ca68bu;
	return x ^ (x >> 16);
}

/* key pair to id: a one-way mix of both halves (this stand-in's own, so no list of valid ids holds it) */
EXPORT uint32_t ESI(uint32_t key1, uint32_t key2)
{
	return mix(mix(key1 ^ 0x9e3779b9u) + key2);
}

/* key check: this stand-in holds no valid key, so every pair is refused */
EXPORT uint32_t VSK(uint32_t key, uint32_t id)
{
	(void)key; (void)id;
	return 0;
}

#define IP_MULTIPLIER 0x2c1b3c6du	/* odd, so the product can be undone */
#define IP_MASK 0x5a17c3e9u

static uint32_t inverse(uint32_t a)	/* multiplicative inverse of an odd number mod 2^32 */
{
	uint32_t x = a;
	for (int i = 0; i < 5; i++) x *= 2 - a * x;
	return x;
}

/* IPv4 address (a.b.c.d as a<<24|b<<16|c<<8|d) to a code; DIP turns the code back */
EXPORT uint32_t EIP(uint32_t ip)
{
	uint32_t x = (ip ^ IP_MASK) * IP_MULTIPLIER;
	return x ^ (x >> 16);
}

EXPORT uint32_t DIP(uint32_t code)
{
	uint32_t x = code ^ (code >> 16);
	return (x * inverse(IP_MULTIPLIER)) ^ IP_MASK;
}

/* ---- licence state ----
 * NA(0) starts the library in the state every user of this version runs in; NA with any other
 * (check) value is refused (returns 0) and changes nothing. Until NA(0) runs every flag reports 0.
 * The flags, 1 = on, by what their callers gate:
 *  NA1 objects: remove/delete a user's objects (ðõä), record objects (Network)
 *  NA2 positions: record positions (Network)
 *  NA3 states: scan aircraft states to send (ðõä), record states (Network)
 *  NA4 variables: apply received effects and variable blocks (ðõä)
 *  NA5 weather: request and pass on weather (ðõä, Network)
 *  NA6 pairs: pair objects with shared aircraft (ðõä)
 *  NA7-NA9 no caller in this version: reserved for a key, which this stand-in never accepts.
 */
static const int startState[9] = { 1, 1, 1, 1, 1, 1, 0, 0, 0 };
static int flags[9];

EXPORT int NA(int value)
{
	if (value == 0)
		memcpy(flags, startState, sizeof flags);
	return 0;
}

EXPORT int NA1(void) { return flags[0]; }
EXPORT int NA2(void) { return flags[1]; }
EXPORT int NA3(void) { return flags[2]; }
EXPORT int NA4(void) { return flags[3]; }
EXPORT int NA5(void) { return flags[4]; }
EXPORT int NA6(void) { return flags[5]; }
EXPORT int NA7(void) { return flags[6]; }
EXPORT int NA8(void) { return flags[7]; }
EXPORT int NA9(void) { return flags[8]; }
