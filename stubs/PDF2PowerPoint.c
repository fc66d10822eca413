/*
 * Stand-in for the vendor's native PDF2PowerPoint.dll, which can't be had here. It is no
 * conversion engine: it renders nothing, decrypts nothing and never passes the licence check.
 * It reads the PDF, counts the page objects it holds, keeps a page selection, and writes in
 * place of a presentation a text file that names the format, the template and the pages.
 * Each call returns 0 for success, else a value of IXRORIO.Exception.ErrorCode.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum
{
    WrongParam = 0x2,
    WrongFormat = 0x3,
    UnrecognizedFileType = 0x5,
    LMLInvalidPIN = 0x7D7,
    PCVOutOfRange = 0xBBC,
    PCVNotEnoughResources = 0xBC2,
    PDLPDFStructure = 0xFB2,
    PDLFileOpen = 0xFC5,
    PDLFileSave = 0xFC6,
    PDLFileCreate = 0xFC7,
};

#define MAX_DOCS 64

/* An open document; pages 0 marks a free slot. selected[n] is set for selected page n. */
typedef struct
{
    uint32_t pages;
    char *selected;
    char *template;
} Doc;

static Doc docs[MAX_DOCS];

/* A docID is a slot's index plus one */
static Doc *find(uint32_t docID)
{
    return docID >= 1 && docID <= MAX_DOCS && docs[docID - 1].pages ? &docs[docID - 1] : NULL;
}

/* UTF-16 path to a new UTF-8 string; NULL for a null or empty path */
static char *utf8(const uint16_t *s)
{
    size_t n = 0, i = 0;
    char *out, *p;

    while (s && s[n])
        n++;
    if (n == 0)
        return NULL;
    out = p = malloc(3 * n + 1);
    while (i < n)
    {
        uint32_t c = s[i++];

        if (c >= 0xD800 && c < 0xDC00 && i < n && s[i] >= 0xDC00 && s[i] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i++] - 0xDC00);
        if (c < 0x80)
            *p++ = c;
        else
        {
            int more = c < 0x800 ? 1 : c < 0x10000 ? 2 : 3;

            *p++ = (0xFF00 >> (more + 1)) | (c >> 6 * more);
            while (more--)
                *p++ = 0x80 | (c >> 6 * more & 0x3F);
        }
    }
    *p = 0;
    return out;
}

/* The whole file in a new buffer; NULL if it can't be read */
static char *readfile(const char *path, size_t *size)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    char *data = NULL;
    size_t got;

    if (!f)
        return NULL;
    *size = 0;
    do
    {
        data = realloc(data, *size + 4096);
        got = fread(data + *size, 1, 4096, f);
        *size += got;
    } while (got == 4096);
    if (ferror(f))
    {
        free(data);
        data = NULL;
    }
    fclose(f);
    return data;
}

/* Page objects: "/Type /Page" or "/Type/Page", not "/Pages" */
static uint32_t countpages(const char *data, size_t size)
{
    uint32_t pages = 0;
    size_t i, k;

    for (i = 0; i + 10 <= size; i++)
    {
        if (memcmp(data + i, "/Type", 5) != 0)
            continue;
        k = data[i + 5] == ' ' ? i + 6 : i + 5;
        if (k + 5 <= size && memcmp(data + k, "/Page", 5) == 0 && (k + 5 == size || data[k + 5] != 's'))
            pages++;
    }
    return pages;
}

uint32_t PDF2PowerPointClose(uint32_t docID);

uint32_t PDF2PowerPointInitialize(const char *pin)
{
    (void)pin;
    return LMLInvalidPIN;
}

/* Ending closes the documents still open, so a later Close of one of them fails */
void PDF2PowerPointUnInitialize(void)
{
    uint32_t docID;

    for (docID = 1; docID <= MAX_DOCS; docID++)
        PDF2PowerPointClose(docID);
}

/* The password is taken and not used */
uint32_t PDF2PowerPointOpen(const uint16_t *inFilePath, uint32_t *docID, const uint16_t *templateFilePath, const char *password)
{
    char *path = utf8(inFilePath), *template = utf8(templateFilePath), *data, *check = NULL;
    size_t size, templateSize;
    uint32_t result = 0, pages = 0, slot = 0;

    (void)password;
    data = readfile(path, &size);
    free(path);
    if (!data || (template && !(check = readfile(template, &templateSize))))
        result = PDLFileOpen;
    else if (size < 5 || memcmp(data, "%PDF-", 5) != 0)
        result = UnrecognizedFileType;
    else if (!(pages = countpages(data, size)))
        result = PDLPDFStructure;
    while (!result && slot < MAX_DOCS && docs[slot].pages)
        slot++;
    if (!result && slot == MAX_DOCS)
        result = PCVNotEnoughResources;
    if (!result)
    {
        docs[slot].selected = calloc(pages + 1, 1);
        docs[slot].template = template;
        docs[slot].pages = pages;
        *docID = slot + 1;
    }
    else
        free(template);
    free(check);
    free(data);
    return result;
}

uint32_t PDF2PowerPointGetPagesNum(uint32_t docID, uint32_t *pagesNum)
{
    Doc *doc = find(docID);

    if (!doc)
        return WrongParam;
    *pagesNum = doc->pages;
    return 0;
}

uint32_t PDF2PowerPointSelectPageRange(uint32_t docID, uint32_t firstPageNo, uint32_t lastPageNo)
{
    Doc *doc = find(docID);

    if (!doc)
        return WrongParam;
    if (firstPageNo == 0 || firstPageNo > lastPageNo || lastPageNo > doc->pages)
        return PCVOutOfRange;
    memset(doc->selected + firstPageNo, 1, lastPageNo - firstPageNo + 1);
    return 0;
}

uint32_t PDF2PowerPointSelectPage(uint32_t docID, uint32_t pageNo)
{
    return PDF2PowerPointSelectPageRange(docID, pageNo, pageNo);
}

uint32_t PDF2PowerPointRemoveSelection(uint32_t docID)
{
    Doc *doc = find(docID);

    if (!doc)
        return WrongParam;
    memset(doc->selected, 0, doc->pages + 1);
    return 0;
}

/* The template given here applies, else the one given to Open */
uint32_t PDF2PowerPointConvert(uint32_t docID, const uint16_t *outFilePath, uint8_t format, const uint16_t *templateFilePath)
{
    Doc *doc = find(docID);
    char *path, *template;
    FILE *f;
    uint32_t n, all;

    if (!doc)
        return WrongParam;
    if (format != 1 && format != 2)
        return WrongFormat;
    path = utf8(outFilePath);
    f = path ? fopen(path, "w") : NULL;
    free(path);
    if (!f)
        return PDLFileCreate;
    template = utf8(templateFilePath);
    fprintf(f, "%s\n", format == 1 ? "PPTX" : "ODP");
    if (template || doc->template)
        fprintf(f, "template %s\n", template ? template : doc->template);
    free(template);
    all = !memchr(doc->selected + 1, 1, doc->pages);
    for (n = 1; n <= doc->pages; n++)
        if (all || doc->selected[n])
            fprintf(f, "page %u\n", n);
    return fclose(f) ? PDLFileSave : 0;
}

uint32_t PDF2PowerPointClose(uint32_t docID)
{
    Doc *doc = find(docID);

    if (!doc)
        return WrongParam;
    free(doc->selected);
    free(doc->template);
    memset(doc, 0, sizeof *doc);
    return 0;
}

/* The one-shot: open, convert every page, close */
uint32_t PDF2PowerPoint(const uint16_t *inFilePath, const uint16_t *outFilePath, uint8_t format, const uint16_t *templateFilePath, const char *password)
{
    uint32_t docID = 0, result = PDF2PowerPointOpen(inFilePath, &docID, templateFilePath, password);

    if (result == 0)
    {
        result = PDF2PowerPointConvert(docID, outFilePath, format, NULL);
        PDF2PowerPointClose(docID);
    }
    return result;
}
