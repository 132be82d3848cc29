/*
 * Stand-in for the native PDF2Text engine (PDF2Text.dll), which can't be had here. It exports the
 * entry points that src/PDF2Text.cs declares, as its marshalling sends them, and does the PDF work
 * with poppler-glib. Status 0 is success; any other is an IXRORIO.Exception.ErrorCode number.
 * The licence check refuses every PIN. Template paths are accepted and never read.
 */
#include <stdint.h>
#include <glib.h>
#include <poppler.h>

enum
{
  ItemtNotFound = 6,
  LMLInvalidPIN = 2007,
  PCVOutOfRange = 3004,
  PCVFileCreate = 3022,
  PDLWrongFormat = 4015,
  PDLPDFWrongPassword = 4026,
  PDLFileOpen = 4037
};

/* One opened document; selected has a flag a page, or is NULL while the selection is empty. */
typedef struct
{
  PopplerDocument *pdf;
  gboolean *selected;
} Document;

static GMutex lock;
static GHashTable *documents; /* handle -> Document */
static uint32_t lastID;

static void FreeDocument(gpointer data)
{
  Document *doc = data;
  g_object_unref(doc->pdf);
  g_free(doc->selected);
  g_free(doc);
}

static Document *Find(uint32_t docID)
{
  return documents ? g_hash_table_lookup(documents, GUINT_TO_POINTER(docID)) : NULL;
}

/* An LPWStr arrives as UTF-16; NULL stays NULL. */
static char *Utf8(const gunichar2 *text)
{
  return text ? g_utf16_to_utf8(text, -1, NULL, NULL, NULL) : NULL;
}

static uint32_t OpenPdf(const gunichar2 *inFilePath, const char *password, PopplerDocument **pdf)
{
  char *path = Utf8(inFilePath);
  gchar *data;
  gsize length;
  gboolean read = path && g_file_get_contents(path, &data, &length, NULL);
  g_free(path);
  if (!read) return PDLFileOpen;
  GBytes *bytes = g_bytes_new_take(data, length);
  GError *error = NULL;
  *pdf = poppler_document_new_from_bytes(bytes, password, &error);
  g_bytes_unref(bytes);
  if (*pdf) return 0;
  uint32_t status = g_error_matches(error, POPPLER_ERROR, POPPLER_ERROR_ENCRYPTED) ? PDLPDFWrongPassword : PDLWrongFormat;
  g_error_free(error);
  return status;
}

/* Writes, UTF-8, the text of every page whose flag is set (of all pages when selected is NULL),
   each followed by a form feed. */
static uint32_t WritePages(PopplerDocument *pdf, const gboolean *selected, const gunichar2 *outFilePath)
{
  GString *text = g_string_new(NULL);
  int count = poppler_document_get_n_pages(pdf);
  for (int i = 0; i < count; i++)
  {
    if (selected && !selected[i]) continue;
    PopplerPage *page = poppler_document_get_page(pdf, i);
    char *pageText = page ? poppler_page_get_text(page) : NULL;
    g_string_append(g_string_append(text, pageText ? pageText : ""), "\f");
    g_free(pageText);
    if (page) g_object_unref(page);
  }
  char *path = Utf8(outFilePath);
  gboolean written = path && g_file_set_contents(path, text->str, text->len, NULL);
  g_free(path);
  g_string_free(text, TRUE);
  return written ? 0 : PCVFileCreate;
}

uint32_t PDF2TextInitialize(const char *pin)
{
  (void)pin;
  return LMLInvalidPIN;
}

void PDF2TextUnInitialize(void)
{
  g_mutex_lock(&lock);
  if (documents) g_hash_table_remove_all(documents);
  g_mutex_unlock(&lock);
}

uint32_t PDF2Text(const gunichar2 *inFilePath, const gunichar2 *outFilePath, const gunichar2 *templateFilePath, const char *password)
{
  PopplerDocument *pdf;
  uint32_t status = OpenPdf(inFilePath, password, &pdf);
  if (status == 0)
  {
    status = WritePages(pdf, NULL, outFilePath);
    g_object_unref(pdf);
  }
  return status;
}

uint32_t PDF2TextOpen(const gunichar2 *inFilePath, uint32_t *docID, const gunichar2 *templateFilePath, const char *password)
{
  PopplerDocument *pdf;
  uint32_t status = OpenPdf(inFilePath, password, &pdf);
  if (status == 0)
  {
    Document *doc = g_new0(Document, 1);
    doc->pdf = pdf;
    g_mutex_lock(&lock);
    if (!documents) documents = g_hash_table_new_full(NULL, NULL, NULL, FreeDocument);
    *docID = ++lastID;
    g_hash_table_insert(documents, GUINT_TO_POINTER(*docID), doc);
    g_mutex_unlock(&lock);
  }
  return status;
}

uint32_t PDF2TextGetPagesNum(uint32_t docID, uint32_t *pagesNum)
{
  g_mutex_lock(&lock);
  Document *doc = Find(docID);
  if (doc) *pagesNum = poppler_document_get_n_pages(doc->pdf);
  g_mutex_unlock(&lock);
  return doc ? 0 : ItemtNotFound;
}

uint32_t PDF2TextSelectPageRange(uint32_t docID, uint32_t firstPageNo, uint32_t lastPageNo)
{
  g_mutex_lock(&lock);
  Document *doc = Find(docID);
  uint32_t status = doc ? 0 : ItemtNotFound;
  if (doc)
  {
    uint32_t count = poppler_document_get_n_pages(doc->pdf);
    if (firstPageNo < 1 || firstPageNo > lastPageNo || lastPageNo > count)
    {
      status = PCVOutOfRange;
    }
    else
    {
      if (!doc->selected) doc->selected = g_new0(gboolean, count);
      for (uint32_t pageNo = firstPageNo; pageNo <= lastPageNo; pageNo++) doc->selected[pageNo - 1] = TRUE;
    }
  }
  g_mutex_unlock(&lock);
  return status;
}

uint32_t PDF2TextSelectPage(uint32_t docID, uint32_t pageNo)
{
  return PDF2TextSelectPageRange(docID, pageNo, pageNo);
}

uint32_t PDF2TextRemoveSelection(uint32_t docID)
{
  g_mutex_lock(&lock);
  Document *doc = Find(docID);
  if (doc) g_clear_pointer(&doc->selected, g_free);
  g_mutex_unlock(&lock);
  return doc ? 0 : ItemtNotFound;
}

uint32_t PDF2TextConvert(uint32_t docID, const gunichar2 *outFilePath, const gunichar2 *templateFilePath)
{
  g_mutex_lock(&lock);
  Document *doc = Find(docID);
  uint32_t status = doc ? WritePages(doc->pdf, doc->selected, outFilePath) : ItemtNotFound;
  g_mutex_unlock(&lock);
  return status;
}

uint32_t PDF2TextClose(uint32_t docID)
{
  g_mutex_lock(&lock);
  gboolean removed = documents && g_hash_table_remove(documents, GUINT_TO_POINTER(docID));
  g_mutex_unlock(&lock);
  return removed ? 0 : ItemtNotFound;
}
