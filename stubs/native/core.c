// Stand-in for the native game core: replays the packet script that NATIVE_SCRIPT names and logs what the C# side hands it.
#define _POSIX_C_SOURCE 200809L
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

// Buffers the C# side hands over at init and again after each of its collections; they are written later.
static int *s_input, *s_output;
static float *s_output_float;
static char **s_str;
static short *s_unity, *s_native;
static int s_native_size, s_port_num;
static float *s_pos_scale, *s_vertices, *s_uvs;
static int *s_triangles;
static unsigned char *s_colors;
static int s_particle_max;

static char s_assets[4096] = ".";
static char *s_strings[32];

// Debug collision mesh: x, y, z and r, g, b, a per vertex.
static float *s_coll_vtx;
static unsigned char *s_coll_color;
static int s_coll_num;

// FieldSet UVs of the current call: layer, first element, and u, v pairs.
static struct field_uv { int layer, start, num; float *uv; } s_field_uv[16];
static int s_field_uv_num;

static FILE *s_script;
static char *s_line;
static size_t s_line_size;
static int s_line_no;
static int s_next_frame = -1;	// call number of the next block, -1 once the script has ended
static int s_frame;				// GameUpdate calls so far
static int s_out, s_out_float;	// fill points of output and output_float

#define MAX_TOKENS 16384
static char *s_tok[MAX_TOKENS];
static char s_semicolon[] = ";";

static void bad(const char *what)
{
	printf("core: script line %d: bad %s\n", s_line_no, what);
}

// Splits a line in place: a quoted text is one token that keeps its opening quote, ';' stands
// alone, '#' starts a comment.
static int split(char *p)
{
	int n = 0;
	for (;;) {
		p += strspn(p, " \t\r\n");
		if (*p == '\0' || *p == '#' || n >= MAX_TOKENS - 1)
			return n;
		if (*p == ';') {
			s_tok[n++] = s_semicolon;
			p++;
			continue;
		}
		s_tok[n++] = p;
		p += (*p == '"') ? 1 + strcspn(p + 1, "\"") : strcspn(p, " \t\r\n;");
		if (*p == ';')
			s_tok[n++] = s_semicolon;
		if (*p != '\0')
			*p++ = '\0';
	}
}

static long long num(const char *s)
{
	char *e;
	const char *d = (*s == '-') ? s + 1 : s;
	long long v = strtoll(s, &e, (d[0] == '0' && (d[1] == 'x' || d[1] == 'X')) ? 16 : 10);
	if (e == s || *e != '\0')
		bad(s);
	return v;
}

static float fnum(const char *s)
{
	char *e;
	float v = strtof(s, &e);
	if (e == s || *e != '\0')
		bad(s);
	return v;
}

static const char *text(const char *s)
{
	return (*s == '"') ? s + 1 : s;
}

// Writes tok[1..n) from element tok[0] of an array of comps values per element; type 'f' float,
// 'i' int, 'b' byte. cap < 0: size unknown.
static void put(void *dst, int type, int comps, int cap, char **tok, int n)
{
	int at = (int)num(tok[0]) * comps, i;
	if (dst == NULL || at < 0 || (cap >= 0 && at + n - 1 > cap * comps)) {
		bad("range");
		return;
	}
	for (i = 1; i < n; i++, at++) {
		if (type == 'f')
			((float *)dst)[at] = fnum(tok[i]);
		else if (type == 'i')
			((int *)dst)[at] = (int)num(tok[i]);
		else
			((unsigned char *)dst)[at] = (unsigned char)num(tok[i]);
	}
}

// Empties a menu buffer: no packets on any port, fill point just after the header.
static void clear(short *b)
{
	memset(b, 0, 2 * s_port_num * sizeof(short));
	b[2 * s_port_num] = 2 * s_port_num + 1;
}

static int s_at, s_full;

static void word(int v)
{
	if (s_at < s_native_size - 1)
		s_native[s_at++] = (short)v;
	else
		s_full = 1;
}

// Appends one packet to the native buffer as MenuPortSystem.Receive reads it: [len][words][next].
static void port_packet(char **tok, int n)
{
	short *b = s_native;
	int port = (int)num(tok[0]), fill, tail, i;
	const unsigned char *p;
	if (b == NULL || port < 0 || port >= s_port_num) {
		bad("port");
		return;
	}
	fill = b[2 * s_port_num];
	s_at = fill + 1;
	s_full = 0;
	for (i = 1; i < n; i++) {
		if (tok[i][0] == '"') {
			// UTF-8 to UTF-16 units
			for (p = (const unsigned char *)tok[i] + 1; *p != '\0'; ) {
				unsigned c = *p++;
				int more = c >= 0xf0 ? 3 : c >= 0xe0 ? 2 : c >= 0xc0 ? 1 : 0;
				if (more)
					c &= 0x3f >> more;
				for (; more > 0 && (*p & 0xc0) == 0x80; more--)
					c = c << 6 | (*p++ & 0x3f);
				if (c >= 0x10000) {
					c -= 0x10000;
					word(0xd800 | c >> 10);
					c = 0xdc00 | (c & 0x3ff);
				}
				word(c);
			}
		}
		else if (tok[i][0] == 'i' && tok[i][1] == ':') {
			int v = (int)num(tok[i] + 2);
			word(v & 0xffff);
			word(v >> 16);
		}
		else if (tok[i][0] == 'f' && tok[i][1] == ':') {
			float f = fnum(tok[i] + 2);
			unsigned v;
			memcpy(&v, &f, 4);
			word(v & 0xffff);
			word(v >> 16);
		}
		else {
			word((int)num(tok[i]));
		}
	}
	if (s_full) {
		printf("core: native buffer full, packet for port %d dropped\n", port);
		return;
	}
	b[fill] = s_at - fill - 1;
	tail = b[s_port_num + port];
	b[(b[port] == 0 || tail == 0) ? port : tail] = fill;
	b[s_port_num + port] = s_at;
	b[s_at++] = 0;
	b[2 * s_port_num] = s_at;
}

static void run_line(int n)
{
	const char *op = s_tok[0];
	int i, j;
	if (strcmp(op, "flag") == 0 && n == 2) {
		s_output[0] = (int)num(s_tok[1]);
	}
	else if (strcmp(op, "cmd") == 0 && n >= 2) {
		for (i = 1; i < n && s_tok[i] != s_semicolon; i++)
			s_output[s_out++] = (int)num(s_tok[i]);
		for (i++; i < n; i++)
			s_output_float[s_out_float++] = fnum(s_tok[i]);
	}
	else if (strcmp(op, "str") == 0 && n == 3) {
		i = (int)num(s_tok[1]);
		if (i < 0 || i >= 32) {
			bad("string slot");
			return;
		}
		free(s_strings[i]);
		s_str[i] = s_strings[i] = strdup(text(s_tok[2]));
	}
	else if (strcmp(op, "port") == 0 && n >= 2) {
		port_packet(s_tok + 1, n - 1);
	}
	else if (strcmp(op, "particle") == 0 && n >= 3) {
		op = s_tok[1];
		if (strcmp(op, "pos") == 0)
			put(s_pos_scale, 'f', 3, 2, s_tok + 2, n - 2);
		else if (strcmp(op, "tri") == 0)
			put(s_triangles, 'i', 1, s_particle_max * 6, s_tok + 2, n - 2);
		else if (strcmp(op, "vtx") == 0)
			put(s_vertices, 'f', 3, s_particle_max * 4, s_tok + 2, n - 2);
		else if (strcmp(op, "uv") == 0)
			put(s_uvs, 'f', 2, s_particle_max * 4, s_tok + 2, n - 2);
		else if (strcmp(op, "color") == 0)
			put(s_colors, 'b', 4, s_particle_max * 4, s_tok + 2, n - 2);
		else
			bad(op);
	}
	else if (strcmp(op, "fielduv") == 0 && n >= 3 && s_field_uv_num < 16) {
		struct field_uv *u = &s_field_uv[s_field_uv_num++];
		u->layer = (int)num(s_tok[1]);
		u->start = (int)num(s_tok[2]);
		u->num = n - 3;
		u->uv = malloc(u->num * sizeof(float) + 1);
		for (i = 0; i < u->num; i++)
			u->uv[i] = fnum(s_tok[3 + i]);
	}
	else if (strcmp(op, "coll") == 0 && n > 1 && (n - 1) % 7 == 0) {
		for (i = 1; i < n; i += 7, s_coll_num++) {
			s_coll_vtx = realloc(s_coll_vtx, (s_coll_num + 1) * 3 * sizeof(float));
			s_coll_color = realloc(s_coll_color, (s_coll_num + 1) * 4);
			for (j = 0; j < 3; j++)
				s_coll_vtx[s_coll_num * 3 + j] = fnum(s_tok[i + j]);
			for (j = 0; j < 4; j++)
				s_coll_color[s_coll_num * 4 + j] = (unsigned char)num(s_tok[i + 3 + j]);
		}
	}
	else {
		bad(op);
	}
}

// Runs the script lines up to the next "frame" line, or to its end.
static void run_block(void)
{
	int n;
	while (getline(&s_line, &s_line_size, s_script) >= 0) {
		s_line_no++;
		n = split(s_line);
		if (n == 0)
			continue;
		if (strcmp(s_tok[0], "frame") == 0 && n == 2) {
			s_next_frame = (int)num(s_tok[1]);
			return;
		}
		run_line(n);
	}
	fclose(s_script);
	s_script = NULL;
	s_next_frame = -1;
}

// Logs, in the order they were sent, the packets the C# side put on the unity buffer, then empties it.
static void read_unity(void)
{
	int ofs, port, o, i;
	if (s_unity == NULL)
		return;
	for (ofs = 2 * s_port_num + 1; ofs < s_unity[2 * s_port_num]; ofs += s_unity[ofs] + 2) {
		for (port = 0; port < s_port_num; port++) {
			for (o = s_unity[port]; o != 0 && o != ofs; o = s_unity[o + 1 + s_unity[o]])
				;
			if (o == ofs)
				break;
		}
		printf("core: menu %d port %d", s_frame, port);
		for (i = 0; i < s_unity[ofs]; i++)
			printf(" %d", s_unity[ofs + 1 + i]);
		printf("\n");
	}
	fflush(stdout);
	clear(s_unity);
}

int DevInit(const char *assetsPath, const char *savePath, int langagesNumber)
{
	snprintf(s_assets, sizeof s_assets, "%s", assetsPath);
	printf("core: DevInit %s %s %d\n", assetsPath, savePath, langagesNumber);
	fflush(stdout);
	return 1;
}

static void take_packet(int *input, int *output, float *output_float, char **str)
{
	s_input = input;
	s_output = output;
	s_output_float = output_float;
	s_str = str;
}

void GameInit(int *input, int *output, float *output_float, char **str)
{
	const char *path = getenv("NATIVE_SCRIPT");
	take_packet(input, output, output_float, str);
	s_script = (path != NULL) ? fopen(path, "r") : NULL;
	printf("core: GameInit script %s%s\n", path ? path : "(none)", (path && !s_script) ? " missing" : "");
	// Lines before the first "frame" line are read now.
	if (s_script != NULL)
		run_block();
	fflush(stdout);
}

void GameUpdate(int pad_press, int pad_toggle)
{
	int i;
	s_frame++;
	printf("core: update %d flag %#x pad %d %d in", s_frame, s_output[0], pad_press, pad_toggle);
	for (i = 0; s_input[i] != -1; i++)
		printf(" %d", s_input[i]);
	printf("\n");
	read_unity();
	// Once C# has drained every port the native buffer starts again from its head.
	if (s_native != NULL) {
		for (i = 0; i < s_port_num && s_native[i] == 0; i++)
			;
		if (i == s_port_num)
			clear(s_native);
	}
	for (i = 0; i < s_field_uv_num; i++)
		free(s_field_uv[i].uv);
	s_field_uv_num = 0;
	s_out = 1;
	s_out_float = 0;
	while (s_next_frame >= 0 && s_next_frame <= s_frame)
		run_block();
	s_output[s_out] = -1;
	fflush(stdout);
}

void ResetNativePacket(int *input, int *output, float *output_float, char **str)
{
	take_packet(input, output, output_float, str);
	printf("core: ResetNativePacket\n");
	fflush(stdout);
}

void MenuPortInit(short portNum, short *unityBuffer, short unitySize, short *nativeBuffer, short nativeSize)
{
	s_port_num = portNum;
	s_unity = unityBuffer;
	s_native = nativeBuffer;
	s_native_size = nativeSize;
	clear(s_unity);
	clear(s_native);
}

void MenuPortResetNativePacket(short *unityBuffer, short *nativeBuffer)
{
	int port, o, n = 0;
	s_unity = unityBuffer;
	s_native = nativeBuffer;
	read_unity();
	for (port = 0; port < s_port_num; port++)
		for (o = s_native[port]; o != 0; o = s_native[o + 1 + s_native[o]])
			n++;
	clear(s_native);
	printf("core: MenuPortResetNativePacket dropped %d\n", n);
	fflush(stdout);
}

// Nothing is drawn; the menu packets are read at the next GameUpdate. It touches no buffer, since the
// game calls it while the cleaner may have let the collector move them.
void UnityRenderEvent(int eventId)
{
}

void DebugSetMapName(const char *map_name)
{
	printf("core: DebugSetMapName %s\n", map_name);
	fflush(stdout);
}

void DebugSetValue(int type, int val, int opt)
{
	printf("core: DebugSetValue %d %d %d\n", type, val, opt);
	fflush(stdout);
}

int DebugGetValue(int type, int *opt)
{
	return (type == 0) ? s_coll_num : 0;
}

void DebugCollSetMesh(float *vtx, unsigned char *color, int *tri)
{
	int i;
	memcpy(vtx, s_coll_vtx, s_coll_num * 3 * sizeof(float));
	memcpy(color, s_coll_color, s_coll_num * 4);
	for (i = 0; i < s_coll_num; i++)
		tri[i] = i;
}

void FieldSet(float *dst, int opt)
{
	int i;
	for (i = 0; i < s_field_uv_num; i++)
		if (s_field_uv[i].layer == (opt & 1))
			memcpy(dst + s_field_uv[i].start * 2, s_field_uv[i].uv, s_field_uv[i].num * sizeof(float));
}

void *FileReadAllBytes(const char *fname)
{
	char path[8192];
	FILE *f;
	long size;
	char *data;
	snprintf(path, sizeof path, "%s/%s", s_assets, fname);
	f = fopen(path, "rb");
	if (f == NULL) {
		printf("core: FileReadAllBytes %s missing\n", path);
		fflush(stdout);
		return NULL;
	}
	fseek(f, 0, SEEK_END);
	size = ftell(f);
	rewind(f);
	data = malloc(size + 1);
	size = fread(data, 1, size, f);
	fclose(f);
	return data;
}

void FreeFileMemory(void *data)
{
	free(data);
}

static void take_particle(float *posScale, int *indics, float *vertices, float *uvs, unsigned char *colors)
{
	s_pos_scale = posScale;
	s_triangles = indics;
	s_vertices = vertices;
	s_uvs = uvs;
	s_colors = colors;
}

void ParticleSystemInit(float *posScale, int *indics, float *vertices, float *uvs, unsigned char *colors)
{
	// The first index slot comes holding the quad capacity.
	s_particle_max = indics[0];
	take_particle(posScale, indics, vertices, uvs, colors);
}

void ParticleSystemResetNativePacket(float *posScale, int *indics, float *vertices, float *uvs, unsigned char *colors)
{
	take_particle(posScale, indics, vertices, uvs, colors);
	printf("core: ParticleSystemResetNativePacket\n");
	fflush(stdout);
}

int IsLoadNativeCode(void)
{
	return 1;
}
