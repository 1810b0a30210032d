/* Stand-in for the kernel32 ini file call GetPrivateProfileString with Unicode strings: reads
   "[section]" and "key=value" lines of a plain text file. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef unsigned short wchar;

static char *narrow(const wchar *s)
{
	size_t n = 0, i = 0;
	char *out;
	if (!s) return NULL;
	while (s[n]) n++;
	out = malloc(n * 3 + 1);
	for (; *s; s++) {
		if (*s < 0x80) out[i++] = (char)*s;
		else if (*s < 0x800) { out[i++] = 0xC0 | (*s >> 6); out[i++] = 0x80 | (*s & 0x3F); }
		else { out[i++] = 0xE0 | (*s >> 12); out[i++] = 0x80 | ((*s >> 6) & 0x3F); out[i++] = 0x80 | (*s & 0x3F); }
	}
	out[i] = 0;
	return out;
}

/* a Windows path: its backslashes become slashes */
static char *narrow_path(const wchar *s)
{
	char *out = narrow(s), *c;
	for (c = out; c && *c; c++) if (*c == '\\') *c = '/';
	return out;
}

static int widen(const char *s, wchar *out, int size)
{
	int n = 0;
	const unsigned char *p = (const unsigned char *)s;
	while (*p && n < size - 1) {
		if (*p < 0x80) out[n++] = *p++;
		else if ((*p & 0xE0) == 0xC0 && p[1]) { out[n++] = ((p[0] & 0x1F) << 6) | (p[1] & 0x3F); p += 2; }
		else if (p[1] && p[2]) { out[n++] = ((p[0] & 0x0F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F); p += 3; }
		else break;
	}
	if (size > 0) out[n] = 0;
	return n;
}

static char *trim(char *s)
{
	char *end;
	while (*s == ' ' || *s == '\t') s++;
	end = s + strlen(s);
	while (end > s && (end[-1] == ' ' || end[-1] == '\t' || end[-1] == '\r' || end[-1] == '\n')) *--end = 0;
	return s;
}

/* Is this line "[section]"? */
static int is_section(char *line, const char *section)
{
	char *s = trim(line), *close;
	if (*s != '[' || !(close = strchr(s, ']'))) return 0;
	*close = 0;
	return section ? strcasecmp(trim(s + 1), section) == 0 : 1;
}

/* Is this line "key=..."? Then *value points at the value. */
static int is_key(char *line, const char *key, char **value)
{
	char *eq = strchr(line, '=');
	if (!eq) return 0;
	*eq = 0;
	if (strcasecmp(trim(line), key)) return 0;
	*value = trim(eq + 1);
	return 1;
}

int GetPrivateProfileString(const wchar *wsection, const wchar *wkey, const wchar *wdefault,
	wchar *result, int size, const wchar *wpath)
{
	char *section = narrow(wsection), *key = narrow(wkey), *path = narrow_path(wpath), *def = narrow(wdefault);
	char line[1024], copy[1024], *value = NULL;
	int in_section = 0, n;
	FILE *f = path ? fopen(path, "r") : NULL;
	while (f && !value && fgets(line, sizeof line, f)) {
		strcpy(copy, line);
		if (is_section(copy, NULL)) in_section = is_section(line, section);
		else if (in_section && key && is_key(line, key, &value)) value = strcpy(copy, value);
	}
	if (f) fclose(f);
	n = widen(value ? value : def ? def : "", result, size);
	free(section); free(key); free(path); free(def);
	return n;
}
