/*
 * Stand-in for the two kernel32 functions the program imports, for running under Mono on Linux.
 * GetConsoleWindow is a plain stand-in that returns a non-null handle. GetPrivateProfileString
 * does the real work: it reads the INI file and returns the key's value or the default.
 */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

/* Any non-null value serves as the console window's handle. */
void *GetConsoleWindow(void)
{
    return (void *)1;
}

/* Strips leading and trailing white space in place and returns the trimmed start. */
static char *trim(char *text)
{
    char *end;

    while (isspace((unsigned char)*text))
    {
        text++;
    }
    end = text + strlen(text);
    while (end > text && isspace((unsigned char)end[-1]))
    {
        end--;
    }
    *end = '\0';
    return text;
}

/*
 * Copies the value of key in [section] of the file, or the default where the file, section or
 * key is missing, into buffer, cut to size - 1 characters. Section and key names are matched
 * case-insensitively. Returns the number of characters copied.
 */
int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *buffer, int size, const char *fileName)
{
    char line[4096];
    const char *value = def ? def : "";
    int inSection = 0;
    int found = 0;
    FILE *file;
    size_t length;

    if (buffer == NULL || size <= 0)
    {
        return 0;
    }

    file = (section && key && fileName) ? fopen(fileName, "r") : NULL;
    if (file != NULL)
    {
        while (!found && fgets(line, sizeof line, file) != NULL)
        {
            char *text = trim(line);
            char *equals;

            if (*text == '[')
            {
                char *close = strchr(text, ']');
                if (close != NULL)
                {
                    *close = '\0';
                    inSection = strcasecmp(trim(text + 1), section) == 0;
                }
            }
            else if (inSection && (equals = strchr(text, '=')) != NULL)
            {
                *equals = '\0';
                if (strcasecmp(trim(text), key) == 0)
                {
                    value = trim(equals + 1);
                    found = 1;
                }
            }
        }
        fclose(file);
    }

    length = strlen(value);
    if (length > (size_t)(size - 1))
    {
        length = (size_t)(size - 1);
    }
    memmove(buffer, value, length);
    buffer[length] = '\0';
    return (int)length;
}
