/*
 * Stand-in for libcashreg.dll, the pinpad terminal's native library. The pinpad and the bank host are
 * not rebuilt: this plain stand-in is written from the plugin's calls alone (External/LibCashReg.cs,
 * External/Structs/, GarmeFenWrapper.cs). It answers JSON-RPC 2.0 requests, calls the plugin's
 * continue, print and status callbacks, and keeps a batch journal of approved transactions. Every
 * answer is computed from the request and this stand-in's own state.
 * Build: gcc -shared -fPIC -o libcashreg.so libcashreg.c
 */
#include <ctype.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#pragma pack(push, 1)
typedef struct { const char *ptr; uint32_t length; } StringView;
typedef struct {
    int (*on_continue)(void); /* 0: abort, 1: continue */
    void (*on_print)(StringView text);
    void (*on_status)(int status);
} LibraryConfiguration;
#pragma pack(pop)

/* The positions of EnumOperationStatuses. */
enum { OPERATION_STARTED, CURRENCY_SELECTION, AMOUNT_INPUT, PAYMENT_METHOD_SELECTION, CARDHOLDER_VERIFICATION,
       CONNECTION, REQUEST, RESPONSE, ABORTED, FAILED, SUCCESS, TIMEOUT, OPERATION_FINISHED };

typedef struct { char *text; size_t length, size; } Buffer;
typedef struct { char operation[16], rrn[16], pan[20], currency[16]; long long amount; int exp, voided; } Entry;

static const char *operations[] = { "Purchase", "Refund", "Cancel", "ReversalLast" };
static LibraryConfiguration config;
static char config_folder[4096];
static Buffer answer, slip;
static Entry *journal;
static int journal_count;
static unsigned sequence;

static void add(Buffer *buffer, const char *format, ...)
{
    va_list args;
    va_start(args, format);
    int length = vsnprintf(NULL, 0, format, args);
    va_end(args);
    if (buffer->length + length + 1 > buffer->size) {
        buffer->size = (buffer->length + length + 1) * 2;
        buffer->text = realloc(buffer->text, buffer->size);
    }
    va_start(args, format);
    vsnprintf(buffer->text + buffer->length, length + 1, format, args);
    va_end(args);
    buffer->length += length;
}

/* Adds a JSON string, escaping what would end it. */
static void add_string(Buffer *buffer, const char *text)
{
    add(buffer, "\"");
    for (; *text; text++)
        add(buffer, (*text == '"' || *text == '\\') ? "\\%c" : "%c", *text);
    add(buffer, "\"");
}

/* Finds "key": in the request and copies its string or number value; returns 0 when it is absent. */
static int get(const char *json, const char *key, char *value, size_t size)
{
    size_t key_length = strlen(key), n = 0;
    for (const char *p = strchr(json, '"'); p; p = strchr(p + 1, '"')) {
        if (strncmp(p + 1, key, key_length) || p[key_length + 1] != '"')
            continue;
        const char *v = p + key_length + 2;
        while (isspace((unsigned char)*v)) v++;
        if (*v != ':')
            continue;
        for (v++; isspace((unsigned char)*v); v++) {}
        if (*v == '"') {
            for (v++; *v && *v != '"' && n + 1 < size; v++)
                value[n++] = (*v == '\\' && v[1]) ? *++v : *v;
        } else {
            while (*v && !strchr(",}] \t\r\n", *v) && n + 1 < size)
                value[n++] = *v++;
        }
        value[n] = 0;
        return 1;
    }
    value[0] = 0;
    return 0;
}

static void status(int value)
{
    if (config.on_status) config.on_status(value);
}

static void print_slip(void)
{
    if (config.on_print) config.on_print((StringView){ slip.text, (uint32_t)slip.length });
}

static void error(long code, const char *message)
{
    add(&answer, ",\"error\":{\"code\":%ld,\"message\":", code);
    add_string(&answer, message);
    add(&answer, "}");
}

/* Writes minor units with exp decimals: 1234 with 2 gives 12.34. */
static void money(char *text, size_t size, long long minor, int exp)
{
    long long scale = 1;
    for (int i = 0; i < exp; i++) scale *= 10;
    if (exp > 0)
        snprintf(text, size, "%lld.%0*lld", minor / scale, exp, minor % scale);
    else
        snprintf(text, size, "%lld", minor);
}

/* The pinpad is connected when cashreg_config.ini is in the config folder; it names the terminal. */
static int connected(char *terminal_id, size_t size)
{
    char path[4200], line[256];
    snprintf(path, sizeof path, "%s/cashreg_config.ini", config_folder);
    FILE *file = fopen(path, "r");
    if (!file) return 0;
    terminal_id[0] = 0;
    while (fgets(line, sizeof line, file))
        if (!strncmp(line, "TerminalId=", 11)) {
            line[strcspn(line, "\r\n")] = 0;
            snprintf(terminal_id, size, "%s", line + 11);
        }
    fclose(file);
    return 1;
}

static void params_begin(const char *code, const char *text, const char *terminal_id)
{
    add(&answer, ",\"params\":{\"Code\":\"%s\",\"Text\":", code);
    add_string(&answer, text);
    add(&answer, ",\"Terminal ID\":");
    add_string(&answer, terminal_id);
}

/* Adds the count and total of each operation in the batch to the slip. */
static void totals(void)
{
    for (int o = 0; o < 4; o++) {
        long long total = 0;
        int count = 0, exp = 0;
        const char *currency = "";
        for (int i = 0; i < journal_count; i++)
            if (!strcmp(journal[i].operation, operations[o])) {
                count++;
                total += journal[i].amount;
                exp = journal[i].exp;
                currency = journal[i].currency;
            }
        char amount[40];
        money(amount, sizeof amount, total, exp);
        add(&slip, "%s: %d, %s %s\n", operations[o], count, amount, currency);
    }
}

static void report(const char *method, const char *terminal_id)
{
    add(&slip, "%s\nTerminal ID: %s\n", method, terminal_id);
    if (!strcmp(method, "FullReport"))
        for (int i = 0; i < journal_count; i++) {
            char amount[40];
            money(amount, sizeof amount, journal[i].amount, journal[i].exp);
            add(&slip, "%s RRN %s %s %s\n", journal[i].operation, journal[i].rrn, amount, journal[i].currency);
        }
    totals();
    if (!strcmp(method, "Reconciliation")) {
        journal_count = 0;
        add(&slip, "Batch closed\n");
    }
    print_slip();
    params_begin("0", "Report printed", terminal_id);
    add(&answer, "}");
}

static void transaction(const char *request, const char *terminal_id)
{
    char operation[32], amount_text[32], rrn[32], currency[16], exp_text[8];
    get(request, "Operation", operation, sizeof operation);
    get(request, "Amount", amount_text, sizeof amount_text);
    get(request, "Rrn", rrn, sizeof rrn);
    get(request, "Name", currency, sizeof currency);
    get(request, "Exp", exp_text, sizeof exp_text);
    int purchase = !strcmp(operation, "Purchase"), reversal = !strcmp(operation, "ReversalLast");
    if (!purchase && !reversal && strcmp(operation, "Refund") && strcmp(operation, "Cancel")) {
        error(-32602, "Invalid params: unknown operation");
        return;
    }
    status(OPERATION_STARTED);
    status(PAYMENT_METHOD_SELECTION);
    if (config.on_continue && !config.on_continue()) {
        status(ABORTED);
        status(OPERATION_FINISHED);
        params_begin("1", "Operation aborted", terminal_id);
        add(&answer, ",\"Operation\":\"%s\"}", operation);
        return;
    }
    status(CONNECTION);
    status(REQUEST);
    status(RESPONSE);

    long long amount = atoll(amount_text);
    int exp = atoi(exp_text);
    Entry *original = NULL;
    const char *reason = NULL;
    if (!purchase) {
        for (int i = journal_count - 1; i >= 0 && !original; i--)
            if (!strcmp(journal[i].operation, "Purchase") && (reversal || !strcmp(journal[i].rrn, rrn)))
                original = &journal[i];
        if (!original) reason = reversal ? "No purchase to reverse" : "No purchase with this RRN";
        else if (original->voided) reason = "The purchase is already refunded or cancelled";
        else if (!reversal && amount > original->amount) reason = "The amount is above the purchase amount";
        else if (reversal) {
            amount = original->amount;
            exp = original->exp;
            snprintf(currency, sizeof currency, "%s", original->currency);
        }
    }
    if (reason) {
        status(FAILED);
        status(OPERATION_FINISHED);
        params_begin("1", reason, terminal_id);
        add(&answer, ",\"Host RC\":\"12\",\"Operation\":\"%s\"}", operation);
        return;
    }

    time_t now = time(NULL);
    sequence++;
    if (original) original->voided = 1;
    journal = realloc(journal, (journal_count + 1) * sizeof *journal);
    Entry *entry = &journal[journal_count++];
    snprintf(entry->operation, sizeof entry->operation, "%s", operation);
    snprintf(entry->rrn, sizeof entry->rrn, "%06lld%06u", (long long)now % 1000000, sequence % 1000000);
    if (original) snprintf(entry->pan, sizeof entry->pan, "%s", original->pan);
    else snprintf(entry->pan, sizeof entry->pan, "220000******%04u", (unsigned)((now + sequence * 7919u) % 10000));
    snprintf(entry->currency, sizeof entry->currency, "%s", currency);
    entry->amount = amount;
    entry->exp = exp;
    entry->voided = 0;

    char amount_slip[40], auth_code[8], date[16], clock[16];
    money(amount_slip, sizeof amount_slip, amount, exp);
    snprintf(auth_code, sizeof auth_code, "%06u", (unsigned)((now * 31 + sequence * 104729u) % 1000000));
    strftime(date, sizeof date, "%Y-%m-%d", localtime(&now));
    strftime(clock, sizeof clock, "%H:%M:%S", localtime(&now));

    status(SUCCESS);
    add(&slip, "Terminal ID: %s\n%s\nAmount: %s %s\nCard: %s\nRRN: %s\nAuth code: %s\nReceipt: %u\n%s %s\nAPPROVED\n",
        terminal_id, operation, amount_slip, currency, entry->pan, entry->rrn, auth_code, sequence, date, clock);
    print_slip();
    status(OPERATION_FINISHED);

    params_begin("0", "Approved", terminal_id);
    add(&answer, ",\"RRN\":\"%s\",\"ReceiptNum\":\"%u\",\"Host RC\":\"00\",\"Date\":\"%s\",\"Time\":\"%s\","
        "\"Amount\":\"%lld\",\"PAN\":\"%s\",\"AuthCode\":\"%s\",\"Method\":\"Transaction\",\"Operation\":\"%s\"}",
        entry->rrn, sequence, date, clock, amount, entry->pan, auth_code, operation);
}

/* The caller frees the path buffer when the call returns, so the config folder is copied. */
void SetPaths(StringView config_path, StringView logger_path)
{
    (void)logger_path;
    size_t length = config_path.length < sizeof config_folder ? config_path.length : sizeof config_folder - 1;
    memcpy(config_folder, config_path.ptr, length);
    config_folder[length] = 0;
}

/* The newest configuration wins. */
void ConfigureLibrary(LibraryConfiguration configuration)
{
    config = configuration;
}

/* The answer stays in the library's buffer until the next call. */
StringView RunOperationOnTerminal(StringView command)
{
    char *request = malloc(command.length + 1);
    memcpy(request, command.ptr, command.length);
    request[command.length] = 0;
    answer.length = 0;
    slip.length = 0;

    char method[32], id[32], terminal_id[64], date[16], clock[16];
    get(request, "method", method, sizeof method);
    get(request, "id", id, sizeof id);
    add(&answer, "{\"jsonrpc\":\"2.0\",\"id\":");
    add_string(&answer, id);
    add(&answer, ",\"method\":");
    add_string(&answer, method);

    if (!connected(terminal_id, sizeof terminal_id))
        error(-32001, "No connection with the pinpad");
    else if (!strcmp(method, "TestConnection")) {
        params_begin("0", "Connection OK", terminal_id);
        add(&answer, "}");
    } else if (!strcmp(method, "SetDateTime")) {
        get(request, "Date", date, sizeof date);
        get(request, "Time", clock, sizeof clock);
        int valid = strlen(date) == 6 && strlen(clock) == 6;
        for (int i = 0; valid && i < 6; i++)
            valid = isdigit((unsigned char)date[i]) && isdigit((unsigned char)clock[i]);
        if (!valid)
            error(-32602, "Invalid params: Date is yyMMdd and Time is HHmmss");
        else {
            params_begin("0", "Date and time set", terminal_id);
            add(&answer, "}");
        }
    } else if (!strcmp(method, "Transaction"))
        transaction(request, terminal_id);
    else if (!strcmp(method, "ShortReport") || !strcmp(method, "FullReport") || !strcmp(method, "Reconciliation"))
        report(method, terminal_id);
    else
        error(-32601, "Method not found");

    add(&answer, "}");
    free(request);
    return (StringView){ answer.text, (uint32_t)answer.length };
}
