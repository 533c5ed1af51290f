#!/usr/bin/env python3
"""Stand-in for Microsoft SQL Server 2008 R2, the database host of the add-in's and the runtime's jobs.

SQL Server can't run here. This is a plain stand-in, not a database engine: it speaks TDS 7.4 on a
loopback port (no TLS, any SQL login accepted, no MARS) and answers what the project's code and LINQ
to SQL send (SQL batches, RPC sp_executesql and named procedures, transaction-manager requests) from
a real store: SQLite, one file <data>/<catalog>.sqlite per database. T-SQL is rewritten to SQLite;
user table [s].[t] is SQLite table "s.t". The sys.* catalog views are computed from SQLite's own
schema (sqlite_master, pragma table_info / index_list / foreign_key_list) into per-connection temp
tables; procedure definitions, created schemas and extended properties live in side tables (__sa_*).
Its one fixed answer is its identity: ProductVersion 10.50.1600.1, collation SQL_Latin1_General_CP1_CI_AS.

Start: python3 stubs/SqlServer/sqlserver.py --port PORT --data DIR [--seed stubs/SqlServer/seed.sql]
       [--ready-file FILE]   (FILE is written once the seed has run and the port listens)
Stop:  kill <pid>
Tests find it through the BACKEND_SQL_PORT setting: Data Source=127.0.0.1,PORT;Initial Catalog=Sample;User ID=sa;Password=sa
"""
import argparse, datetime, decimal, itertools, json, math, os, re, socket, sqlite3, struct, threading, time, uuid

VERSION = '10.50.1600.1'
SERVER_NAME = 'STANDIN'
COLLATION_NAME = 'SQL_Latin1_General_CP1_CI_AS'
COLLATION = b'\x09\x04\xd0\x00\x34'
DATA_DIR = '.'


class SqlError(Exception):
    def __init__(self, number, msg):
        Exception.__init__(self, msg)
        self.number = number


class ReturnSignal(Exception):
    def __init__(self, value):
        self.value = value


# ---------------------------------------------------------------- values and types

class TV(object):
    """A value read from a column whose SQL Server type is known (via its declared type)."""
    __slots__ = ('t', 'v')

    def __init__(self, t, v):
        self.t, self.v = t, v


def uw(x):
    x = x.v if isinstance(x, TV) else x
    if isinstance(x, decimal.Decimal):
        return float(x)
    if isinstance(x, bool):
        return int(x)
    return x


def _num(b, f):
    try:
        return f(b.decode() if isinstance(b, bytes) else b)
    except Exception:
        return f(float(b)) if f is int else None


for _n in ('int', 'bigint', 'smallint', 'tinyint', 'bit'):
    sqlite3.register_converter(_n, lambda b, n=_n: TV(n, _num(b, int)))
for _n in ('float', 'real'):
    sqlite3.register_converter(_n, lambda b, n=_n: TV(n, _num(b, float)))
for _n in ('decimal', 'numeric', 'money', 'smallmoney'):
    sqlite3.register_converter(_n, lambda b, n=_n: TV(n, _num(b, decimal.Decimal)))
for _n in ('nvarchar', 'nchar', 'varchar', 'char', 'ntext', 'sysname', 'xml', 'sql_variant',
           'uniqueidentifier', 'datetime', 'smalldatetime', 'date', 'datetime2', 'time'):
    sqlite3.register_converter(_n, lambda b, n=_n: TV(n, b.decode('utf-8', 'replace')))
for _n in ('varbinary', 'binary', 'image', 'timestamp'):
    sqlite3.register_converter(_n, lambda b, n=_n: TV(n, bytes(b)))

# name, system_type_id, user_type_id, max_length, precision, scale, has collation
TYPES = [('bigint', 127, 127, 8, 19, 0, 0), ('binary', 173, 173, 8000, 0, 0, 0), ('bit', 104, 104, 1, 1, 0, 0),
         ('char', 175, 175, 8000, 0, 0, 1), ('date', 40, 40, 3, 10, 0, 0), ('datetime', 61, 61, 8, 23, 3, 0),
         ('datetime2', 42, 42, 8, 27, 7, 0), ('decimal', 106, 106, 17, 38, 38, 0), ('float', 62, 62, 8, 53, 0, 0),
         ('image', 34, 34, 16, 0, 0, 0), ('int', 56, 56, 4, 10, 0, 0), ('money', 60, 60, 8, 19, 4, 0),
         ('nchar', 239, 239, 8000, 0, 0, 1), ('ntext', 99, 99, 16, 0, 0, 1), ('numeric', 108, 108, 17, 38, 38, 0),
         ('nvarchar', 231, 231, 8000, 0, 0, 1), ('real', 59, 59, 4, 24, 0, 0), ('smalldatetime', 58, 58, 4, 16, 0, 0),
         ('smallint', 52, 52, 2, 5, 0, 0), ('smallmoney', 122, 122, 4, 10, 4, 0), ('sql_variant', 98, 98, 8016, 0, 0, 0),
         ('sysname', 231, 256, 256, 0, 0, 1), ('text', 35, 35, 16, 0, 0, 1), ('time', 41, 41, 5, 16, 7, 0),
         ('timestamp', 189, 189, 8, 0, 0, 0), ('tinyint', 48, 48, 1, 3, 0, 0), ('uniqueidentifier', 36, 36, 16, 0, 0, 0),
         ('varbinary', 165, 165, 8000, 0, 0, 0), ('varchar', 167, 167, 8000, 0, 0, 1), ('xml', 241, 241, -1, 0, 0, 0)]
TYPE_BY_NAME = dict((t[0], t) for t in TYPES)
ALIASES = {'integer': 'int', 'boolean': 'bit', 'double': 'float', 'string': 'nvarchar', 'character': 'char'}
TEXT_TYPES = ('nvarchar', 'nchar', 'varchar', 'char', 'ntext', 'text', 'sysname', 'xml')


class Col(object):
    """A column's SQL Server type: base name, max_length in bytes (-1 = max), precision, scale."""

    def __init__(self, name, base, length=None, prec=None, scale=None, nullable=True, identity=False):
        base = ALIASES.get(base, base)
        if base not in TYPE_BY_NAME:
            base = 'nvarchar'
        t = TYPE_BY_NAME[base]
        self.name, self.base, self.nullable, self.identity = name, base, nullable, identity
        self.prec, self.scale = t[4], t[5]
        if base in ('nvarchar', 'nchar'):
            self.maxlen = -1 if length == -1 else 2 * (length or 1)
        elif base in ('varchar', 'char', 'varbinary', 'binary'):
            self.maxlen = -1 if length == -1 else (length or 1)
        elif base in ('ntext', 'text', 'image', 'xml'):
            self.maxlen = -1 if base == 'xml' else 16
        else:
            self.maxlen = t[3]
        if base in ('decimal', 'numeric'):
            self.prec = length or 18
            self.scale = prec or 0
            self.maxlen = 5 if self.prec < 10 else 9 if self.prec < 20 else 13 if self.prec < 29 else 17
        if scale is not None:
            self.scale = scale

    def type_id(self):
        t = TYPE_BY_NAME[self.base]
        return t[1], t[2]


DECL_RE = re.compile(r'\s*([a-z_][a-z_0-9]*)((?:\s+[a-z_][a-z_0-9]*)*)\s*(?:\(\s*(-?\d+|max)\s*(?:,\s*(-?\d+)\s*)?\))?')


def col_from_decl(name, decl, nullable=True):
    m = DECL_RE.match((decl or '').lower())
    if not m:
        return Col(name, 'nvarchar', 4000, nullable=nullable)
    words = m.group(2).split()
    a1 = m.group(3)
    a1 = -1 if a1 == 'max' else (int(a1) if a1 is not None else None)
    a2 = int(m.group(4)) if m.group(4) is not None else None
    base = m.group(1)
    identity = 'identity' in words
    if identity and base not in ('decimal', 'numeric'):
        a1 = a2 = None
    return Col(name, base, a1, a2, None, nullable and not identity, identity)


# ---------------------------------------------------------------- tokenizer and tree

TOKEN_RE = re.compile(r"""
 (?P<ws>\s+)
|(?P<com>--[^\n]*|/\*.*?\*/)
|(?P<str>[Nn]?'(?:[^']|'')*')
|(?P<br>\[(?:[^\]]|\]\])*\])
|(?P<dq>"(?:[^"]|"")*")
|(?P<var>@@?[A-Za-z0-9_#$@]+)
|(?P<hex>0[xX][0-9A-Fa-f]*)
|(?P<num>(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?)
|(?P<word>[A-Za-z_#][A-Za-z0-9_#$]*)
|(?P<op><>|!=|>=|<=|\|\||[-+*/%=<>(),.;~&|^!:{}])
""", re.S | re.X)


class Tok(object):
    __slots__ = ('k', 's', 'pos', 'end')

    def __init__(self, k, s, pos=0, end=0):
        self.k, self.s, self.pos, self.end = k, s, pos, end

    def up(self):
        return self.s.upper() if self.k == 'word' else None

    def ident(self):
        if self.k == 'br':
            return self.s[1:-1].replace(']]', ']')
        if self.k == 'dq':
            return self.s[1:-1].replace('""', '"')
        if self.k == 'word':
            return self.s
        return None

    def __repr__(self):
        return self.s


def tokenize(text):
    out, pos = [], 0
    while pos < len(text):
        m = TOKEN_RE.match(text, pos)
        if not m:
            raise SqlError(102, "Incorrect syntax near '%s'." % text[pos:pos + 10])
        k = m.lastgroup
        if k not in ('ws', 'com'):
            s = m.group(k)
            if k == 'var':
                s = s.lower()
            out.append(Tok(k, s, pos, m.end()))
        pos = m.end()
    return out


class Group(list):
    """A parenthesised token group; the parentheses themselves are implied."""
    pos = end = 0


def tree(toks):
    stack = [[]]
    for t in toks:
        if t.s == '(' and t.k == 'op':
            g = Group()
            g.pos = t.pos
            stack.append(g)
        elif t.s == ')' and t.k == 'op':
            if len(stack) == 1:
                raise SqlError(102, "Incorrect syntax near ')'.")
            g = stack.pop()
            g.end = t.end
            stack[-1].append(g)
        else:
            stack[-1].append(t)
    if len(stack) != 1:
        raise SqlError(102, "Incorrect syntax near '('.")
    return stack[0]


def is_w(x, *words):
    return isinstance(x, Tok) and x.k == 'word' and x.s.upper() in words


def is_op(x, *ops):
    return isinstance(x, Tok) and x.k == 'op' and x.s in ops


def dq(name):
    return Tok('dq', '"' + name.replace('"', '""') + '"')


def render(items):
    out = []
    for x in items:
        if isinstance(x, Group):
            out.append('(' + render(x) + ')')
        elif x.k == 'br':
            out.append(dq(x.ident()).s)
        elif x.k == 'str' and x.s[0] in 'Nn':
            out.append(x.s[1:])
        elif x.k == 'hex':
            out.append("X'" + x.s[2:] + ('0' if len(x.s) % 2 else '') + "'")
        elif x.k == 'var':
            out.append('@' + x.s.lstrip('@').replace('#', '_').replace('$', '_') if not x.s.startswith('@@')
                       else '@__' + x.s[2:])
        else:
            out.append(x.s)
    return ' '.join(out)


def split_commas(items):
    parts, cur = [], []
    for x in items:
        if is_op(x, ','):
            parts.append(cur)
            cur = []
        else:
            cur.append(x)
    if cur or parts:
        parts.append(cur)
    return parts


def name_chain(items, i):
    """Reads a dotted name at items[i]; returns (list of name parts, next index)."""
    parts = []
    while i < len(items) and isinstance(items[i], Tok) and items[i].k in ('word', 'br', 'dq'):
        parts.append(items[i].ident())
        if i + 2 < len(items) + 1 and i + 1 < len(items) and is_op(items[i + 1], '.'):
            i += 2
        else:
            i += 1
            break
    return parts, i


# ---------------------------------------------------------------- T-SQL -> SQLite rewriting

RESERVED = set('''SELECT FROM WHERE AND OR NOT AS ON JOIN INNER LEFT RIGHT OUTER FULL CROSS GROUP BY ORDER HAVING
UNION ALL DISTINCT TOP INSERT INTO VALUES UPDATE SET DELETE CREATE ALTER DROP TABLE VIEW INDEX IN EXISTS IS LIKE
BETWEEN CASE WHEN THEN ELSE END ASC DESC WITH OVER PARTITION ESCAPE PRIMARY KEY FOREIGN REFERENCES CONSTRAINT
DEFAULT UNIQUE CHECK CLUSTERED NONCLUSTERED EXEC EXECUTE DECLARE IF WHILE BEGIN RETURN COLLATE OPEN
FETCH CLOSE CURSOR FOR EXCEPT INTERSECT LIMIT APPLY PERCENT TIES OUTPUT'''.split())
SIMPLE_FUNCS = {'ISNULL': 'ifnull', 'LEN': '__len', 'DATALENGTH': '__datalength', 'GETDATE': '__getdate',
                'GETUTCDATE': '__getdate', 'SYSDATETIME': '__getdate', 'NEWID': '__newid', 'CHARINDEX': '__charindex',
                'SUBSTRING': 'substr', 'SERVERPROPERTY': '__serverproperty', 'DB_NAME': '__db_name', 'DB_ID': '__db_id',
                'OBJECT_ID': '__object_id', 'OBJECT_NAME': '__object_name', 'SCHEMA_NAME': '__schema_name',
                'SCHEMA_ID': '__schema_id', 'SCOPE_IDENTITY': '__scope_identity', 'IDENT_CURRENT': '__ident_current',
                'USER_NAME': '__user_name', 'SUSER_SNAME': '__user_name', 'CURRENT_USER': '__user_name',
                'LEFT': '__left', 'RIGHT': '__right', 'QUOTENAME': '__quotename', 'CEILING': '__ceiling',
                'FLOOR': '__floor', 'REPLICATE': '__replicate', 'SPACE': '__space', 'COUNT_BIG': 'count',
                'YEAR': '__year', 'MONTH': '__month', 'DAY': '__day', 'SQUARE': '__square', 'POWER': '__power',
                'REVERSE': '__reverse', 'STR': '__str'}
CAST_TYPES = {'int': 'INTEGER', 'bigint': 'INTEGER', 'smallint': 'INTEGER', 'tinyint': 'INTEGER', 'bit': 'INTEGER',
              'decimal': 'REAL', 'numeric': 'REAL', 'float': 'REAL', 'real': 'REAL', 'money': 'REAL',
              'smallmoney': 'REAL', 'varbinary': 'BLOB', 'binary': 'BLOB', 'image': 'BLOB'}


class Rewriter(object):
    def __init__(self, session):
        self.s = session

    def rewrite(self, items):
        """Rewrites one level of a token tree (and its groups) in place of a new list."""
        items = list(items)
        items = self.functions(items)
        items = self.names(items)
        items = self.top(items)
        items = self.plus(items)
        out = []
        for x in items:
            out.append(Group(self.rewrite(x)) if isinstance(x, Group) else x)
        # COLLATE <name> -> COLLATE SQLCI / BINARY
        for i in range(len(out) - 1):
            if is_w(out[i], 'COLLATE') and isinstance(out[i + 1], Tok):
                n = out[i + 1].ident() or ''
                out[i + 1] = Tok('word', 'BINARY' if '_CS_' in n.upper() or n.upper().endswith('_BIN') else 'SQLCI')
        # WITH (NOLOCK) table hints
        res, i = [], 0
        while i < len(out):
            if is_w(out[i], 'WITH') and i + 1 < len(out) and isinstance(out[i + 1], Group) and \
                    all(isinstance(t, Tok) and t.up() in ('NOLOCK', 'READUNCOMMITTED', 'HOLDLOCK', 'UPDLOCK', 'ROWLOCK', 'TABLOCK', 'NOEXPAND') or is_op(t, ',') for t in out[i + 1]):
                i += 2
                continue
            res.append(out[i])
            i += 1
        return res

    def functions(self, items):
        out, i = [], 0
        while i < len(items):
            x = items[i]
            nxt = items[i + 1] if i + 1 < len(items) else None
            if isinstance(x, Tok) and x.k == 'word' and isinstance(nxt, Group) and x.s.upper() not in RESERVED \
                    and not (out and is_op(out[-1], '.')):
                u = x.s.upper()
                if u == 'CONVERT':
                    parts = split_commas(nxt)
                    typ = Col('', (parts[0][0].ident() or 'nvarchar').lower())
                    expr = Group(parts[1])
                    cast = CAST_TYPES.get(typ.base)
                    if typ.base == 'sql_variant' or cast is None and typ.base not in TEXT_TYPES:
                        out.append(expr)
                    else:
                        out += [Tok('word', 'CAST'), Group(list(expr) + [Tok('word', 'AS'), Tok('word', cast or 'TEXT')])]
                    i += 2
                    continue
                if u == 'CAST':
                    j = max(k for k, t in enumerate(nxt) if is_w(t, 'AS'))
                    typ = Col('', (nxt[j + 1].ident() or 'nvarchar').lower())
                    cast = CAST_TYPES.get(typ.base)
                    if typ.base == 'sql_variant' or cast is None and typ.base not in TEXT_TYPES:
                        out.append(Group(nxt[:j]))
                    else:
                        out += [x, Group(list(nxt[:j]) + [Tok('word', 'AS'), Tok('word', cast or 'TEXT')])]
                    i += 2
                    continue
                if u in ('DATEPART', 'DATEADD', 'DATEDIFF', 'DATENAME'):
                    g = Group(nxt)
                    g[0] = Tok('str', "'" + g[0].s.lower() + "'")
                    out += [Tok('word', '__' + u.lower()), g]
                    i += 2
                    continue
                if u in SIMPLE_FUNCS:
                    out += [Tok('word', SIMPLE_FUNCS[u]), nxt]
                    i += 2
                    continue
            if isinstance(x, Tok) and x.k == 'word' and x.s.upper() in ('CURRENT_TIMESTAMP', 'CURRENT_USER') and not isinstance(nxt, Group):
                out += [Tok('word', '__getdate' if x.s.upper() == 'CURRENT_TIMESTAMP' else '__user_name'), Group()]
                i += 1
                continue
            out.append(x)
            i += 1
        return out

    def names(self, items):
        out, i = [], 0
        schemas = self.s.schemas()
        prev = None
        while i < len(items):
            x = items[i]
            if isinstance(x, Tok) and x.k in ('word', 'br', 'dq') and not (out and is_op(out[-1], '.')) \
                    and (x.k != 'word' or x.s.upper() not in RESERVED or (i + 1 < len(items) and is_op(items[i + 1], '.'))):
                parts, j = name_chain(items, i)
                if len(parts) >= 3 and parts[1].lower() in schemas and (parts[0].lower() == self.s.catalog.lower() or parts[0].lower() in ('master', 'tempdb')):
                    parts = parts[1:]
                if len(parts) >= 2 and parts[0].lower() in schemas:
                    sch = schemas[parts[0].lower()]
                    nm = parts[1].lower() if sch == 'sys' else parts[1]
                    toks = [dq(sch + '.' + nm)]
                    for p in parts[2:]:
                        toks += [Tok('op', '.'), dq(p)]
                    out += toks
                    i = j
                    prev = toks[-1]
                    continue
                if len(parts) == 1 and is_w(prev, 'FROM', 'JOIN', 'INTO', 'UPDATE', 'TABLE', 'REFERENCES') and \
                        not (j < len(items) and isinstance(items[j], Group) and not is_w(prev, 'INTO', 'TABLE', 'REFERENCES')):
                    if not parts[0].startswith('#') and self.s.object_exists('dbo.' + parts[0]):
                        out.append(dq('dbo.' + parts[0]))
                        i = j
                        prev = out[-1]
                        continue
            out.append(x)
            prev = x
            i += 1
        return out

    def top(self, items):
        for i, x in enumerate(items):
            if is_w(x, 'SELECT'):
                j = i + 1
                while j < len(items) and is_w(items[j], 'DISTINCT', 'ALL'):
                    j += 1
                if j < len(items) and is_w(items[j], 'TOP'):
                    n = items[j + 1]
                    k = j + 2
                    while k < len(items) and is_w(items[k], 'PERCENT', 'WITH', 'TIES'):
                        k += 1
                    rest = items[k:]
                    end = next((m for m, t in enumerate(rest) if is_w(t, 'UNION', 'EXCEPT', 'INTERSECT')), len(rest))
                    rest = self.top(rest[:end]) + [Tok('word', 'LIMIT'), n] + rest[end:]
                    return items[:j] + rest
        return items

    def unit(self, items, i):
        """End index of the operand starting at items[i], or None."""
        n = len(items)
        while i < n and is_op(items[i], '-', '+', '~'):
            i += 1
        if i >= n:
            return None
        x = items[i]
        if isinstance(x, Group):
            return i + 1
        if is_w(x, 'CASE'):
            depth = 0
            for j in range(i, n):
                if is_w(items[j], 'CASE'):
                    depth += 1
                elif is_w(items[j], 'END'):
                    depth -= 1
                    if depth == 0:
                        return j + 1
            return None
        if x.k in ('str', 'num', 'var', 'hex') or is_w(x, 'NULL'):
            return i + 1
        if x.k in ('word', 'br', 'dq') and (x.k != 'word' or x.s.upper() not in RESERVED):
            j = i
            while j + 2 < n + 1 and j + 1 < n and is_op(items[j + 1], '.'):
                j += 2
            if j + 1 < n and isinstance(items[j + 1], Group):
                j += 1
            return j + 1
        return None

    def plus(self, items):
        out, i, n = [], 0, len(items)
        while i < n:
            e = self.unit(items, i)
            if e is None:
                out.append(items[i])
                i += 1
                continue
            terms, ops, start, j = [], [], i, e
            cur = list(items[i:e])
            while j < n and is_op(items[j], '+', '-', '*', '/', '%'):
                e2 = self.unit(items, j + 1)
                if e2 is None:
                    break
                op = items[j].s
                if op in '+-':
                    terms.append(cur)
                    ops.append(op)
                    cur = list(items[j + 1:e2])
                else:
                    cur += items[j:e2]
                j = e2
            terms.append(cur)
            if '+' not in ops:
                out += items[start:j]
            else:
                acc = terms[0]
                for op, t in zip(ops, terms[1:]):
                    if op == '+':
                        acc = [Tok('word', '__plus'), Group(acc + [Tok('op', ',')] + t)]
                    else:
                        acc = [Group(acc + [Tok('op', '-')] + t)]
                out += acc
            i = j
        return out


def sel_item_hints(items, agg=None):
    """Top-level select-list items of a SELECT: returns a list of Col or None per item (agg types SUM/MIN/MAX/AVG)."""
    if not items or not is_w(items[0], 'SELECT'):
        return []
    i = 1
    while i < len(items) and is_w(items[i], 'DISTINCT', 'ALL'):
        i += 1
    if i < len(items) and is_w(items[i], 'TOP'):
        i += 2
    end = next((k for k in range(i, len(items)) if is_w(items[k], 'FROM', 'INTO', 'WHERE', 'UNION', 'ORDER', 'GROUP')), len(items))
    hints = []
    for part in split_commas(items[i:end]):
        h = None
        if part and is_w(part[0], 'CONVERT') and len(part) > 1 and isinstance(part[1], Group):
            t = part[1][0]
            args = part[1][1] if len(part[1]) > 1 and isinstance(part[1][1], Group) else []
            h = Col('', (t.ident() or '').lower(), *[int(a.s) if a.k == 'num' else -1 for a in args if isinstance(a, Tok) and a.k in ('num', 'word')][:2])
        elif part and is_w(part[0], 'CAST') and len(part) > 1 and isinstance(part[1], Group):
            g = part[1]
            j = max(k for k, t in enumerate(g) if is_w(t, 'AS'))
            h = Col('', (g[j + 1].ident() or '').lower())
        elif part and (is_w(part[0], 'COUNT') or is_w(part[0], 'COUNT_BIG')):
            h = Col('', 'int' if part[0].s.upper() == 'COUNT' else 'bigint')
        elif agg and part and is_w(part[0], 'SUM', 'MIN', 'MAX', 'AVG') and len(part) > 1 and isinstance(part[1], Group):
            h = agg(part[0].s.upper(), [t for t in part[1] if not is_w(t, 'DISTINCT')], items[end:])
        hints.append(h)
    return hints


# ---------------------------------------------------------------- statement splitting

STARTERS = set('''SELECT INSERT UPDATE DELETE DECLARE SET EXEC EXECUTE IF ELSE WHILE BEGIN END OPEN FETCH CLOSE
DEALLOCATE CREATE ALTER DROP PRINT RETURN USE COMMIT ROLLBACK TRUNCATE GRANT SAVE'''.split())


def is_module(cur):
    return len(cur) > 1 and cur[0].up() in ('CREATE', 'ALTER') and cur[1].up() in ('PROC', 'PROCEDURE', 'VIEW', 'FUNCTION', 'TRIGGER')


def split_statements(toks):
    stmts, cur, depth, case = [], [], 0, 0
    for t in toks:
        if t.k == 'op' and t.s == ';' and depth == 0 and not is_module(cur):
            if cur:
                stmts.append(cur)
            cur, case = [], 0
            continue
        u = t.up()
        if depth == 0 and u in STARTERS and cur:
            first = cur[0].up()
            second = cur[1].up() if len(cur) > 1 else None
            prev = cur[-1].up()
            split = True
            if is_module(cur):
                split = False
            elif u in ('END', 'ELSE') and case > 0:
                split = False
            elif u == 'SELECT' and (prev in ('UNION', 'ALL', 'EXCEPT', 'INTERSECT', 'FOR') or
                                    first == 'INSERT' and not any(x.up() in ('VALUES', 'SELECT') for x in cur)):
                split = False
            elif u == 'SET' and (first == 'UPDATE' and not any(x.up() == 'SET' for x in cur) or prev in ('DELETE', 'UPDATE')):
                split = False
            elif u in ('UPDATE', 'DELETE') and prev in ('ON', 'FOR'):
                split = False
            elif u in ('DROP', 'SET') and first == 'ALTER':
                split = False
            elif u in ('EXEC', 'EXECUTE') and first == 'INSERT' and not any(x.up() in ('VALUES', 'SELECT') for x in cur):
                split = False
            elif first == 'BEGIN' and len(cur) == 1 and u == 'END':
                split = True
            if split:
                stmts.append(cur)
                cur, case = [], 0
        if t.k == 'op' and t.s == '(':
            depth += 1
        elif t.k == 'op' and t.s == ')':
            depth -= 1
        elif u == 'CASE':
            case += 1
        elif u == 'END' and case > 0:
            case -= 1
        cur.append(t)
    if cur:
        stmts.append(cur)
    return stmts


def build_nodes(stmts, i=0, until_end=False):
    """Statement list -> nodes: ('stmt', toks) | ('if', cond, then, else) | ('while', cond, body) | ('block', nodes)."""
    nodes = []
    while i < len(stmts):
        node, i = build_node(stmts, i)
        if node == 'END':
            if until_end:
                return nodes, i
            continue
        nodes.append(node)
    return nodes, i


def build_node(stmts, i):
    s = stmts[i]
    u = s[0].up()
    if u == 'END' and len(s) == 1:
        return 'END', i + 1
    if u == 'BEGIN' and (len(s) == 1 or s[1].up() not in ('TRAN', 'TRANSACTION', 'DISTRIBUTED')):
        rest = [s[1:]] if len(s) > 1 else []
        body, j = build_nodes(rest + stmts[i + 1:], 0, True)
        return ('block', body), i + 1 + j - len(rest)
    if u in ('IF', 'WHILE'):
        if i + 1 >= len(stmts):
            raise SqlError(102, "Incorrect syntax near '%s'." % s[-1].s)
        then, j = build_node(stmts, i + 1)
        if u == 'WHILE':
            return ('while', s[1:], then), j
        els = None
        if j < len(stmts) and stmts[j][0].up() == 'ELSE':
            rest = stmts[j][1:]
            if rest:
                sub = [rest] + stmts[j + 1:]
                els, k = build_node(sub, 0)
                j = j + k
            else:
                els, j = build_node(stmts, j + 1)
        return ('if', s[1:], then, els), j
    return ('stmt', s), i + 1


# ---------------------------------------------------------------- per-catalog shared state

class CatalogState(object):
    def __init__(self):
        self.lock = threading.Lock()
        self.ids = {}
        self.created = {}
        self.counter = 0
        self.sessions = 0
        self.next_id = itertools.count(245575913, 16)

    def oid(self, key):
        with self.lock:
            if key not in self.ids:
                self.ids[key] = next(self.next_id)
                self.created[key] = datetime.datetime.now().strftime('%Y-%m-%d %H:%M:%S.%f')[:23]
            return self.ids[key]


STATES = {}
STATES_LOCK = threading.Lock()
TX_IDS = itertools.count(1)


def cat_state(catalog):
    with STATES_LOCK:
        return STATES.setdefault(catalog.lower(), CatalogState())


def db_path(catalog):
    return os.path.join(DATA_DIR, catalog + '.sqlite')


def list_catalogs():
    names = sorted(f[:-7] for f in os.listdir(DATA_DIR) if f.endswith('.sqlite') and f.lower() != 'master.sqlite')
    return ['master'] + names


def fmt_dt(d):
    """A datetime as SQL Server keeps it: to 1/300 of a second."""
    ticks = int(round((d.hour * 3600 + d.minute * 60 + d.second + d.microsecond / 1e6) * 300))
    d = datetime.datetime(d.year, d.month, d.day) + datetime.timedelta(milliseconds=int(round(ticks * 10 / 3.0)))
    return d.strftime('%Y-%m-%d %H:%M:%S.%f')[:23]


def sqldt(a, b):
    try:
        a, b = _datetime(a), _datetime(b)
    except SqlError:
        pass
    return (a > b) - (a < b)


def sqlci(a, b):
    a, b = a.rstrip(' ').lower(), b.rstrip(' ').lower()
    return (a > b) - (a < b)


SYS_COLS = {
    'objects': "name nvarchar(128) COLLATE SQLCI, object_id int, principal_id int, schema_id int, parent_object_id int, "
               "type char(2) COLLATE SQLCI, type_desc nvarchar(60) COLLATE SQLCI, create_date datetime, modify_date datetime, "
               "is_ms_shipped bit, is_published bit, is_schema_published bit",
    'schemas': "name nvarchar(128) COLLATE SQLCI, schema_id int, principal_id int",
    'columns': "object_id int, name nvarchar(128) COLLATE SQLCI, column_id int, system_type_id tinyint, user_type_id int, "
               "max_length smallint, precision tinyint, scale tinyint, collation_name nvarchar(128) COLLATE SQLCI, is_nullable bit, "
               "is_ansi_padded bit, is_rowguidcol bit, is_identity bit, is_computed bit, is_filestream bit, is_replicated bit, "
               "is_non_sql_subscribed bit, is_merge_published bit, is_dts_replicated bit, is_xml_document bit, "
               "xml_collection_id int, default_object_id int, rule_object_id int",
    'types': "name nvarchar(128) COLLATE SQLCI, system_type_id tinyint, user_type_id int, schema_id int, principal_id int, "
             "max_length smallint, precision tinyint, scale tinyint, collation_name nvarchar(128) COLLATE SQLCI, is_nullable bit, "
             "is_user_defined bit, is_assembly_type bit, default_object_id int, rule_object_id int",
    'indexes': "object_id int, name nvarchar(128) COLLATE SQLCI, index_id int, type tinyint, type_desc nvarchar(60) COLLATE SQLCI, "
               "is_unique bit, data_space_id int, ignore_dup_key bit, is_primary_key bit, is_unique_constraint bit, "
               "fill_factor tinyint, is_padded bit, is_disabled bit, is_hypothetical bit, allow_row_locks bit, allow_page_locks bit",
    'index_columns': "object_id int, index_id int, index_column_id int, column_id int, key_ordinal tinyint, "
                     "partition_ordinal tinyint, is_descending_key bit, is_included_column bit",
    'foreign_key_columns': "constraint_object_id int, constraint_column_id int, parent_object_id int, parent_column_id int, "
                           "referenced_object_id int, referenced_column_id int",
    'extended_properties': "class tinyint, class_desc nvarchar(60) COLLATE SQLCI, major_id int, minor_id int, "
                           "name nvarchar(128) COLLATE SQLCI, value sql_variant",
    'parameters': "object_id int, name nvarchar(128) COLLATE SQLCI, parameter_id int, system_type_id tinyint, user_type_id int, "
                  "max_length smallint, precision tinyint, scale tinyint, is_output bit, is_cursor_ref bit, has_default_value bit, "
                  "is_xml_document bit, default_value sql_variant, xml_collection_id int",
    'databases': "name nvarchar(128) COLLATE SQLCI, database_id int, collation_name nvarchar(128), compatibility_level tinyint, "
                 "state_desc nvarchar(60)",
    'sql_modules': "object_id int, definition nvarchar(-1)",
}
SYS_COLS['foreign_keys'] = SYS_COLS['objects'] + ", referenced_object_id int, key_index_id int, is_disabled bit, " \
    "is_not_for_replication bit, is_not_trusted bit, delete_referential_action tinyint, delete_referential_action_desc nvarchar(60), " \
    "update_referential_action tinyint, update_referential_action_desc nvarchar(60), is_system_named bit"
SYS_COLS['default_constraints'] = SYS_COLS['objects'] + ", parent_column_id int, definition nvarchar(-1), is_system_named bit"
SYS_COLS['key_constraints'] = SYS_COLS['objects'] + ", unique_index_id int, is_system_named bit"
SYS_VIEWS = {'tables': "type = 'U'", 'views': "type = 'V'", 'procedures': "type = 'P'"}
BASE_SCHEMAS = [('dbo', 1), ('guest', 2), ('INFORMATION_SCHEMA', 3), ('sys', 4)]
FK_ACTIONS = {'NO ACTION': 0, 'RESTRICT': 0, 'CASCADE': 1, 'SET NULL': 2, 'SET DEFAULT': 3}
OBJ_DESC = {'U': 'USER_TABLE', 'V': 'VIEW', 'P': 'SQL_STORED_PROCEDURE', 'PK': 'PRIMARY_KEY_CONSTRAINT',
            'F': 'FOREIGN_KEY_CONSTRAINT', 'D': 'DEFAULT_CONSTRAINT', 'UQ': 'UNIQUE_CONSTRAINT'}


def split_top(body):
    """Splits the text of a CREATE TABLE body at top-level commas."""
    parts, depth, cur, q = [], 0, '', None
    for ch in body:
        if q:
            cur += ch
            if ch == q:
                q = None
            continue
        if ch in '"\'':
            q = ch
        elif ch == '(':
            depth += 1
        elif ch == ')':
            depth -= 1
        elif ch == ',' and depth == 0:
            parts.append(cur.strip())
            cur = ''
            continue
        cur += ch
    if cur.strip():
        parts.append(cur.strip())
    return parts


def unq(s):
    s = s.strip()
    return s[1:-1].replace('""', '"') if s.startswith('"') else s


def table_items(sql):
    return split_top(sql[sql.index('(') + 1:sql.rindex(')')])


CONS_RE = re.compile(r'^CONSTRAINT\s+("(?:[^"]|"")*"|\S+)\s+(.*)$', re.I | re.S)


# ---------------------------------------------------------------- the session: one TDS connection

class Session(object):
    def __init__(self):
        self.catalog = None
        self.conn = None
        self.rw = Rewriter(self)
        self.reset()

    def reset(self):
        self.fmtonly = False
        self.nocount = False
        self.vars = {}
        self.cursors = {}
        self.scope_identity = None
        self.rowcount = 0
        self.fetch_status = -1
        if self.conn is not None and self.conn.in_transaction:
            self.conn.rollback()

    # -- store
    def open(self, catalog):
        if catalog.lower() != 'master' and not os.path.exists(db_path(catalog)):
            raise SqlError(4060, 'Cannot open database "%s" requested by the login. The login failed.' % catalog)
        self.close()
        self.catalog = catalog
        self.state = cat_state(catalog)
        self.state.sessions += 1
        c = sqlite3.connect(db_path(catalog), timeout=20, isolation_level=None, check_same_thread=False,
                            detect_types=sqlite3.PARSE_DECLTYPES)
        self.conn = c
        c.create_collation('SQLCI', sqlci)
        c.create_collation('SQLDT', sqldt)
        c.execute('PRAGMA legacy_alter_table=ON')
        for name, n, f in FUNCS:
            c.create_function(name, n, (lambda f: lambda *a: f(self, *a))(f))
        for sql in ('CREATE TABLE IF NOT EXISTS __sa_schemas(name, id)',
                    'CREATE TABLE IF NOT EXISTS __sa_modules(schema, name, type, definition, params)',
                    'CREATE TABLE IF NOT EXISTS __sa_extprops(name, value, l0type, l0name, l1type, l1name, l2type, l2name)'):
            c.execute(sql)
        for t, cols in SYS_COLS.items():
            c.execute('CREATE TEMP TABLE "sys.%s" (%s)' % (t, cols))
        for v, cond in SYS_VIEWS.items():
            c.execute('CREATE TEMP VIEW "sys.%s" AS SELECT * FROM "sys.objects" WHERE %s' % (v, cond))
        self.sys_key = None
        self._schemas = None

    def close(self):
        if self.conn is not None:
            self.conn.close()
            self.conn = None
            self.state.sessions -= 1

    def schemas(self):
        if self._schemas is None:
            d = dict((n.lower(), n) for n, i in BASE_SCHEMAS)
            for (n,) in self.conn.execute('SELECT name FROM __sa_schemas'):
                d[n.lower()] = n
            self._schemas = d
        return self._schemas

    def schema_ids(self):
        d = dict((n.lower(), i) for n, i in BASE_SCHEMAS)
        for n, i in self.conn.execute('SELECT name, id FROM __sa_schemas'):
            d[n.lower()] = i
        return d

    def object_exists(self, name):
        return self.conn.execute("SELECT 1 FROM sqlite_master WHERE type IN ('table','view') AND name = ? COLLATE NOCASE",
                                 (name,)).fetchone() is not None

    def table_name(self, parts):
        """['dbo','T'] or ['T'] -> the store's table name "dbo.T" (existing spelling when known)."""
        if len(parts) >= 3:
            parts = parts[-2:]
        if len(parts) == 1:
            parts = ['dbo'] + parts
        sch = self.schemas().get(parts[0].lower(), parts[0])
        name = sch + '.' + parts[1]
        r = self.conn.execute("SELECT name FROM sqlite_master WHERE type IN ('table','view') AND name = ? COLLATE NOCASE",
                              (name,)).fetchone()
        return r[0] if r else name

    def changed(self):
        self.state.counter += 1
        self._schemas = None

    # -- the catalog
    def refresh_sys(self):
        c = self.conn
        key = (c.execute('PRAGMA schema_version').fetchone()[0], self.state.counter)
        if key == self.sys_key:
            return
        st = self.state
        rows = dict((t, []) for t in SYS_COLS)
        sids = self.schema_ids()
        for n, i in sorted(sids.items(), key=lambda x: x[1]):
            rows['schemas'].append((self.schemas().get(n, n), i, 1))
        for t in TYPES:
            rows['types'].append((t[0], t[1], t[2], 4, None, t[3], t[4], t[5], COLLATION_NAME if t[6] else None, 1, 0, 0, 0, 0))
        self.obj_names = {}

        def obj(key, name, sid, parent, typ, extra=()):
            oid = st.oid(key)
            d = st.created[key]
            r = (name, oid, None, sid, parent, typ.ljust(2), OBJ_DESC[typ], d, d, 0, 0, 0) + tuple(extra)
            return oid, r
        tables = c.execute("SELECT type, name, sql FROM sqlite_master WHERE type IN ('table','view') AND name LIKE '%.%' "
                           "AND name NOT LIKE 'sqlite_%' ORDER BY name").fetchall()
        tinfo = {}
        for typ, full, sql in tables:
            sch, name = full.split('.', 1)
            sid = sids.get(sch.lower())
            if sid is None:
                continue
            oid, r = obj(('obj', full.lower()), name, sid, 0, 'U' if typ == 'table' else 'V')
            rows['objects'].append(r)
            self.obj_names[full.lower()] = oid
            try:
                cols = c.execute('PRAGMA table_info("%s")' % full.replace('"', '""')).fetchall()
            except sqlite3.Error:
                cols = []
            items = table_items(sql) if typ == 'table' else []
            named_defaults = {}
            for it in items:
                if it.startswith('"'):
                    m = re.search(r'CONSTRAINT\s+("(?:[^"]|"")*"|\S+)\s+DEFAULT', it, re.I)
                    if m:
                        named_defaults[unq(it.split(' ', 1)[0]).lower()] = unq(m.group(1))
            colids = {}
            for cid, cname, decl, notnull, dflt, pk in cols:
                col = col_from_decl(cname, decl, not (notnull or pk))
                colids[cname.lower()] = cid + 1
                stid, utid = col.type_id()
                df = 0
                if dflt is not None:
                    dname = named_defaults.get(cname.lower(), 'DF_%s_%s' % (name, cname))
                    df, r = obj(('df', full.lower(), cname.lower()), dname, sid, oid, 'D')
                    d = re.sub(r'__(\w+)\s*\(\s*', r'\1(', dflt)
                    rows['default_constraints'].append(r + (cid + 1, '(' + d + ')' if d.startswith('(') else
                                                            '((' + d + '))' if re.match(r'^-?[\d.]+$', d) else '(' + d + ')',
                                                            0 if cname.lower() in named_defaults else 1))
                    rows['objects'].append(r)
                rows['columns'].append((oid, cname, cid + 1, stid, utid, col.maxlen, col.prec, col.scale,
                                        COLLATION_NAME if col.base in TEXT_TYPES and col.base != 'xml' else None,
                                        int(col.nullable), 0, 0, int(col.identity), 0, 0, 0, 0, 0, 0, 0, 0, df, 0))
            tinfo[full.lower()] = (oid, sid, name, cols, colids, items)
        # keys, indexes and foreign keys (second pass: referenced tables need their ids)
        for full, (oid, sid, name, cols, colids, items) in tinfo.items():
            if not items:
                continue
            pkname, uqnames, fknames = None, [], []
            for it in items:
                m = CONS_RE.match(it)
                cname, rest = (unq(m.group(1)), m.group(2)) if m else (None, it)
                ru = rest.upper()
                if ru.startswith('PRIMARY KEY'):
                    pkname = cname
                elif ru.startswith('UNIQUE'):
                    uqnames.append((cname, [unq(x).lower() for x in split_top(rest[rest.index('(') + 1:rest.rindex(')')])]))
                elif ru.startswith('FOREIGN KEY'):
                    mm = re.match(r'FOREIGN\s+KEY\s*\(([^)]*)\)\s*REFERENCES\s+("(?:[^"]|"")*"|\S+)', rest, re.I)
                    fknames.append((cname, [unq(x.split()[0]).lower() for x in split_top(mm.group(1))], unq(mm.group(2)).lower()))
            pkcols = sorted((pk, cid + 1) for cid, cn, d, nn, df, pk in cols if pk)
            if pkcols:
                pkname = pkname or 'PK_' + name
                kid, r = obj(('pk', full), pkname, sid, oid, 'PK')
                rows['objects'].append(r)
                rows['key_constraints'].append(r + (1, 0))
                rows['indexes'].append((oid, pkname, 1, 1, 'CLUSTERED', 1, 1, 0, 1, 0, 0, 0, 0, 0, 1, 1))
                for k, (pk, colid) in enumerate(pkcols):
                    rows['index_columns'].append((oid, 1, k + 1, colid, k + 1, 0, 0, 0))
            else:
                rows['indexes'].append((oid, None, 0, 0, 'HEAP', 0, 1, 0, 0, 0, 0, 0, 0, 0, 1, 1))
            idx = [r for r in c.execute('PRAGMA index_list("%s")' % full.replace('"', '""')).fetchall() if r[3] != 'pk']
            for n, (seq, iname, uniq, origin, partial) in enumerate(sorted(idx, key=lambda r: r[1])):
                xinfo = [r for r in c.execute('PRAGMA index_xinfo("%s")' % iname.replace('"', '""')).fetchall() if r[5]]
                icols = [r[2].lower() for r in xinfo if r[2]]
                if origin == 'u':
                    iname = next((u for u, ucols in uqnames if ucols == icols and u), 'UQ_%s_%d' % (name, n + 1))
                    kid, r = obj(('uq', full, iname.lower()), iname, sid, oid, 'UQ')
                    rows['objects'].append(r)
                    rows['key_constraints'].append(r + (n + 2, 0))
                elif iname.lower().startswith(full.lower() + '.'):
                    iname = iname[len(full) + 1:]
                rows['indexes'].append((oid, iname, n + 2, 2, 'NONCLUSTERED', uniq, 1, 0, 0, int(origin == 'u'), 0, 0, 0, 0, 1, 1))
                for k, r in enumerate(xinfo):
                    rows['index_columns'].append((oid, n + 2, k + 1, r[1] + 1, k + 1, 0, r[3], 0))
            fks = {}
            for fid, seq, reft, fcol, tcol, onupd, ondel, match in c.execute('PRAGMA foreign_key_list("%s")' % full.replace('"', '""')):
                fks.setdefault(fid, []).append((seq, reft, fcol, tcol, onupd, ondel))
            for fid, fk in sorted(fks.items()):
                fk.sort()
                reft = fk[0][1]
                ref = tinfo.get(reft.lower())
                if ref is None:
                    continue
                fcols = [f[2].lower() for f in fk]
                fkname = next((f for f, fc, rt in fknames if f and fc == fcols and rt == reft.lower()), 'FK_%s_%s' % (name, ref[2]))
                refpk = sorted((pk, cn) for cid, cn, d, nn, df, pk in ref[3] if pk)
                kid, r = obj(('fk', full, fkname.lower()), fkname, sid, oid, 'F')
                rows['objects'].append(r)
                da, ua = FK_ACTIONS.get(fk[0][5].upper(), 0), FK_ACTIONS.get(fk[0][4].upper(), 0)
                descs = ['NO_ACTION', 'CASCADE', 'SET_NULL', 'SET_DEFAULT']
                rows['foreign_keys'].append(r + (ref[0], 1, 0, 0, 0, da, descs[da], ua, descs[ua], 0))
                for k, (seq, rt, fcol, tcol, ou, od) in enumerate(fk):
                    tcol = tcol or (refpk[k][1] if k < len(refpk) else fcol)
                    rows['foreign_key_columns'].append((kid, k + 1, oid, colids.get(fcol.lower()), ref[0], ref[4].get(tcol.lower())))
        # modules: procedures and view definitions
        mods = {}
        for sch, name, typ, definition, params in c.execute('SELECT schema, name, type, definition, params FROM __sa_modules'):
            full = (sch + '.' + name).lower()
            if typ == 'B':
                continue
            if typ == 'V':
                if full in self.obj_names:
                    rows['sql_modules'].append((self.obj_names[full], definition))
                continue
            sid = sids.get(sch.lower())
            if sid is None:
                continue
            oid, r = obj(('obj', full), name, sid, 0, 'P')
            rows['objects'].append(r)
            self.obj_names[full] = oid
            rows['sql_modules'].append((oid, definition))
            mods[full] = (oid, json.loads(params))
            for k, p in enumerate(json.loads(params)):
                col = col_from_decl(p['name'], p['type'])
                stid, utid = col.type_id()
                rows['parameters'].append((oid, p['name'], k + 1, stid, utid, col.maxlen, col.prec, col.scale,
                                           int(p['output']), 0, int(p['default'] is not None), 0, None, 0))
        # extended properties
        for name, value, t0, n0, t1, n1, t2, n2 in c.execute('SELECT * FROM __sa_extprops'):
            r = self.resolve_ep(t0, n0, t1, n1, t2, n2, tinfo, mods, rows)
            if r is not None:
                rows['extended_properties'].append(r + (name, value))
        for i, n in enumerate(list_catalogs()):
            rows['databases'].append((n, 1 if i == 0 else i + 4, COLLATION_NAME, 100, 'ONLINE'))
        for t, rs in rows.items():
            c.execute('DELETE FROM temp."sys.%s"' % t)
            if rs:
                c.executemany('INSERT INTO temp."sys.%s" VALUES (%s)' % (t, ','.join('?' * len(rs[0]))), rs)
        self.sys_key = key

    def resolve_ep(self, t0, n0, t1, n1, t2, n2, tinfo, mods, rows):
        """Level names of an extended property -> (class, class_desc, major_id, minor_id), or None."""
        if not t0:
            return (0, 'DATABASE', 0, 0)
        sid = self.schema_ids().get((n0 or '').lower()) if (t0 or '').upper() == 'SCHEMA' else None
        if sid is None:
            return None
        if not t1:
            return (3, 'SCHEMA', sid, 0)
        sch = self.schemas()[n0.lower()]
        full = (sch + '.' + (n1 or '')).lower()
        oid = self.obj_names.get(full)
        if oid is None:
            return None
        if not t2:
            return (1, 'OBJECT_OR_COLUMN', oid, 0)
        t2, l2 = t2.upper(), (n2 or '').lower()
        if t2 == 'COLUMN' and full in tinfo and l2 in tinfo[full][4]:
            return (1, 'OBJECT_OR_COLUMN', oid, tinfo[full][4][l2])
        if t2 == 'PARAMETER' and full in mods:
            ps = [p['name'].lower() for p in mods[full][1]]
            return (2, 'PARAMETER', oid, ps.index(l2) + 1) if l2 in ps else None
        if t2 == 'INDEX':
            ix = [r for r in rows['indexes'] if r[0] == oid and (r[1] or '').lower() == l2]
            return (7, 'INDEX', oid, ix[0][2]) if ix else None
        if t2 == 'CONSTRAINT':
            ob = [r for r in rows['objects'] if r[4] == oid and r[0].lower() == l2]
            return (1, 'OBJECT_OR_COLUMN', ob[0][1], 0) if ob else None
        return None

    # -- running T-SQL
    def params(self, extra=None):
        p = dict((k, uw(v)) for k, v in self.vars.items())
        p.update({'__rowcount': self.rowcount, '__identity': uw(self.scope_identity), '__fetch_status': self.fetch_status,
                  '__trancount': 1 if self.conn.in_transaction else 0, '__version': 'Microsoft SQL Server 2008 R2 (RTM) - ' + VERSION,
                  '__servername': SERVER_NAME, '__spid': 52, '__error': 0, '__language': 'us_english'})
        return p

    def sql(self, items):
        return render(self.rw.rewrite(items))

    def run(self, sql, params=None):
        try:
            return self.conn.execute(sql, params if params is not None else self.params())
        except sqlite3.Error as e:
            raise map_error(e, sql)

    def eval_expr(self, items):
        self.refresh_sys()
        r = self.run('SELECT ' + self.sql(items)).fetchone()
        return r[0] if r else None

    def run_batch(self, text, out, vars=None):
        """Runs a T-SQL batch (GO separates batches); appends events to out."""
        saved = self.vars
        if vars is not None:
            self.vars = vars
        try:
            for part in re.split(r'(?im)^\s*GO\s*$', text):
                toks = tokenize(part)
                if not toks:
                    continue
                nodes, _ = build_nodes(split_statements(toks))
                try:
                    self.run_nodes(nodes, out, part)
                except ReturnSignal as r:
                    return r.value
        finally:
            self.vars = saved
        return 0

    def run_nodes(self, nodes, out, text):
        for n in nodes:
            self.run_node(n, out, text)

    def run_node(self, n, out, text):
        if n[0] == 'block':
            self.run_nodes(n[1], out, text)
        elif n[0] == 'if':
            if self.cond(n[1]):
                self.run_node(n[2], out, text)
            elif n[3] is not None:
                self.run_node(n[3], out, text)
        elif n[0] == 'while':
            for _ in range(100000):
                if not self.cond(n[1]):
                    break
                self.run_node(n[2], out, text)
        else:
            self.statement(n[1], out, text)

    def cond(self, toks):
        return bool(uw(self.eval_expr([Tok('word', 'CASE'), Tok('word', 'WHEN')] + tree(toks) +
                                      [Tok('word', 'THEN'), Tok('num', '1'), Tok('word', 'ELSE'), Tok('num', '0'), Tok('word', 'END')])))

    def statement(self, toks, out, text):
        u = [t.up() for t in toks[:4]] + [None] * 4
        items = tree(toks)
        if u[0] == 'SELECT':
            if len(toks) > 2 and toks[1].k == 'var' and is_op(toks[2], '='):
                return self.select_assign(items)
            self.refresh_sys()
            if self.fmtonly:
                return out.append(self.shape(items))
            hints = sel_item_hints(items, self.agg_type)
            cur = self.run(self.sql(items))
            out.append(result_event(cur, hints))
            self.rowcount = len(out[-1][2])
        elif u[0] in ('INSERT', 'UPDATE', 'DELETE', 'WITH', 'TRUNCATE'):
            if self.fmtonly:
                return
            if u[0] == 'TRUNCATE':
                items = [Tok('word', 'DELETE'), Tok('word', 'FROM')] + items[2:]
            elif u[0] in ('INSERT', 'DELETE') and u[1] not in ('INTO', 'FROM'):
                items = items[:1] + [Tok('word', 'INTO' if u[0] == 'INSERT' else 'FROM')] + items[1:]
            self.refresh_sys()
            cur = self.run(self.sql(items))
            self.rowcount = cur.rowcount
            if u[0] == 'INSERT':
                self.after_insert(items)
            if not self.nocount:
                out.append(('count', cur.rowcount, {'INSERT': 0xC3, 'DELETE': 0xC4}.get(items[0].up(), 0xC5)))
        elif u[0] in ('CREATE', 'ALTER', 'DROP'):
            if self.fmtonly:
                return
            self.ddl(toks, items, text)
            self.changed()
        elif u[0] == 'DECLARE':
            self.declare(items)
        elif u[0] == 'SET':
            self.set(toks, items)
        elif u[0] in ('EXEC', 'EXECUTE'):
            self.exec_stmt(items, out)
        elif u[0] == 'BEGIN' or u[0] == 'SAVE':
            if u[0] == 'BEGIN' and not self.conn.in_transaction:
                self.begin(out)
        elif u[0] == 'COMMIT':
            if self.conn.in_transaction:
                self.commit(out)
        elif u[0] == 'ROLLBACK':
            if self.conn.in_transaction:
                self.rollback(out)
        elif u[0] == 'OPEN':
            name = toks[1].ident().lower()
            cur = self.run(self.sql(self.cursors[name][0]))
            self.cursors[name] = (self.cursors[name][0], [[uw(v) for v in r] for r in cur.fetchall()])
        elif u[0] == 'FETCH':
            i = next(k for k, t in enumerate(items) if is_w(t, 'FROM'))
            name = items[i + 1].ident().lower()
            rows = self.cursors[name][1]
            vs = [t.s.lstrip('@') for t in items[i + 3:] if isinstance(t, Tok) and t.k == 'var']
            if rows:
                row = rows.pop(0)
                for v, val in zip(vs, row):
                    self.vars[v] = val
                self.fetch_status = 0
            else:
                self.fetch_status = -1
        elif u[0] in ('CLOSE', 'DEALLOCATE'):
            if u[0] == 'DEALLOCATE':
                self.cursors.pop(toks[1].ident().lower(), None)
        elif u[0] == 'RETURN':
            raise ReturnSignal(uw(self.eval_expr(items[1:])) if len(items) > 1 else 0)
        elif u[0] == 'USE':
            old = self.catalog
            self.open(toks[1].ident())
            out.append(('env_db', self.catalog, old))
        elif u[0] in ('PRINT', 'GRANT', 'ELSE', 'END'):
            pass
        else:
            raise SqlError(102, "Incorrect syntax near '%s'." % toks[0].s)

    def select_assign(self, items):
        end = next((k for k in range(1, len(items)) if is_w(items[k], 'FROM')), len(items))
        targets, exprs = [], []
        for part in split_commas(items[1:end]):
            targets.append(part[0].s.lstrip('@'))
            exprs.append(part[2:])
        sel = [Tok('word', 'SELECT')]
        for k, e in enumerate(exprs):
            sel += ([Tok('op', ',')] if k else []) + e
        self.refresh_sys()
        rows = self.run(self.sql(sel + items[end:])).fetchall()
        if rows:
            for t, v in zip(targets, rows[-1]):
                self.vars[t] = uw(v)
        self.rowcount = len(rows)

    def declare(self, items):
        if len(items) > 2 and is_w(items[2], 'CURSOR'):
            i = next(k for k, t in enumerate(items) if is_w(t, 'FOR'))
            self.cursors[items[1].ident().lower()] = (items[i + 1:], [])
            return
        for part in split_commas(items[1:]):
            if part and isinstance(part[0], Tok) and part[0].k == 'var':
                name = part[0].s.lstrip('@')
                eq = next((k for k, t in enumerate(part) if is_op(t, '=')), None)
                self.vars[name] = uw(self.eval_expr(part[eq + 1:])) if eq is not None else None

    def set(self, toks, items):
        if len(toks) > 1 and toks[1].k == 'var':
            eq = next(k for k, t in enumerate(items) if is_op(t, '='))
            self.refresh_sys()
            self.vars[toks[1].s.lstrip('@')] = uw(self.eval_expr(items[eq + 1:]))
            return
        opt = (toks[1].up() if len(toks) > 1 else '') or ''
        on = toks[-1].up() == 'ON'
        if opt == 'FMTONLY':
            self.fmtonly = on
        elif opt == 'NOCOUNT':
            self.nocount = on

    def after_insert(self, items):
        i = next(k for k, t in enumerate(items) if is_w(t, 'INTO', 'INSERT')) + 1
        if is_w(items[i], 'INTO'):
            i += 1
        parts, _ = name_chain(items, i)
        tn = self.table_name(parts)
        idcol = self.identity_col(tn)
        if idcol:
            r = self.conn.execute('SELECT "%s" FROM "%s" WHERE rowid = last_insert_rowid()' % (idcol, tn)).fetchone()
            if r:
                self.scope_identity = uw(r[0])

    def identity_col(self, tn):
        try:
            for cid, name, decl, nn, df, pk in self.conn.execute('PRAGMA table_info("%s")' % tn.replace('"', '""')):
                if 'identity' in (decl or '').lower():
                    return name
        except sqlite3.Error:
            pass
        return None

    def ensure_identity(self, tn):
        trig = '__identity:' + tn
        self.conn.execute('DROP TRIGGER IF EXISTS "%s"' % trig)
        col = self.identity_col(tn)
        if col:
            decl = [d for c, n, d, nn, df, pk in self.conn.execute('PRAGMA table_info("%s")' % tn) if n == col][0]
            m = re.search(r'\(\s*(-?\d+)\s*,\s*(-?\d+)\s*\)', decl)
            seed, inc = (int(m.group(1)), int(m.group(2))) if m else (1, 1)
            self.conn.execute('CREATE TRIGGER "%s" AFTER INSERT ON "%s" WHEN NEW."%s" IS NULL BEGIN UPDATE "%s" SET "%s" = '
                              '(SELECT ifnull(max("%s") + %d, %d) FROM "%s") WHERE rowid = NEW.rowid; END'
                              % (trig, tn, col, tn, col, col, inc, seed, tn))

    # -- DDL
    def ddl(self, toks, items, text):
        verb = toks[0].up()
        i = 1
        unique = False
        while i < len(items) and is_w(items[i], 'UNIQUE', 'CLUSTERED', 'NONCLUSTERED'):
            unique = unique or items[i].up() == 'UNIQUE'
            i += 1
        what = items[i].up() if i < len(items) and isinstance(items[i], Tok) else None
        if what == 'PROC':
            what = 'PROCEDURE'
        parts, j = name_chain(items, i + 1)
        if what == 'DATABASE':
            return self.database_ddl(verb, parts[0])
        if what == 'SCHEMA':
            if verb == 'CREATE':
                if parts[0].lower() in self.schemas():
                    raise SqlError(2714, "There is already an object named '%s' in the database." % parts[0])
                nid = max([i for n, i in self.schema_ids().items()] + [4]) + 1
                self.conn.execute('INSERT INTO __sa_schemas VALUES (?, ?)', (parts[0], nid))
            elif verb == 'DROP':
                self.conn.execute('DELETE FROM __sa_schemas WHERE name = ? COLLATE NOCASE', (parts[0],))
            return
        if what == 'TABLE' and verb == 'CREATE':
            return self.create_table(parts, items[j])
        if what == 'TABLE' and verb == 'ALTER':
            return self.alter_table(self.table_name(parts), items[j:])
        if what in ('TABLE', 'VIEW') and verb == 'DROP':
            for p in split_commas(items[i + 1:]):
                tn = self.table_name(name_chain(p, 0)[0])
                if not self.object_exists(tn):
                    raise SqlError(3701, "Cannot drop the %s '%s', because it does not exist or you do not have permission." % (what.lower(), tn))
                self.run('DROP %s "%s"' % (what, tn), {})
                sch, nm = tn.split('.', 1)
                self.conn.execute('DELETE FROM __sa_modules WHERE schema = ? AND name = ? COLLATE NOCASE', (sch, nm))
            return
        if what == 'INDEX':
            if verb == 'CREATE':
                on = next(k for k, t in enumerate(items) if is_w(t, 'ON'))
                tparts, k = name_chain(items, on + 1)
                tn = self.table_name(tparts)
                cols = Group([t for t in items[k] if not is_w(t, 'ASC')])
                self.run('CREATE %sINDEX "%s" ON "%s" %s' % ('UNIQUE ' if unique else '', tn + '.' + parts[-1], tn,
                                                            render([cols])), {})
            elif verb == 'DROP':
                if j < len(items) and is_w(items[j], 'ON'):
                    tn = self.table_name(name_chain(items, j + 1)[0])
                    iname = parts[0]
                else:
                    tn = self.table_name(parts[:-1])
                    iname = parts[-1]
                self.run('DROP INDEX "%s"' % (tn + '.' + iname), {})
            return
        if what == 'VIEW':
            tn = self.table_name(parts)
            as_i = next(k for k, t in enumerate(items) if is_w(t, 'AS'))
            if verb == 'ALTER':
                self.run('DROP VIEW "%s"' % tn, {})
            self.run('CREATE VIEW "%s" AS %s' % (tn, self.sql(items[as_i + 1:])), {})
            sch, nm = tn.split('.', 1)
            self.conn.execute('DELETE FROM __sa_modules WHERE schema = ? AND name = ? COLLATE NOCASE', (sch, nm))
            self.conn.execute('INSERT INTO __sa_modules VALUES (?, ?, ?, ?, ?)',
                              (sch, nm, 'V', text[toks[0].pos:toks[-1].end].replace(verb, 'CREATE', 1) if verb == 'ALTER' else text[toks[0].pos:toks[-1].end], '[]'))
            return
        if what == 'PROCEDURE':
            if len(parts) == 1:
                parts = ['dbo'] + parts
            sch = self.schemas().get(parts[-2].lower())
            if sch is None:
                raise SqlError(2760, "The specified schema name \"%s\" either does not exist or you do not have permission to use it." % parts[-2])
            exists = self.conn.execute('SELECT 1 FROM __sa_modules WHERE type = ? AND schema = ? AND name = ? COLLATE NOCASE',
                                       ('P', sch, parts[-1])).fetchone()
            if verb == 'DROP':
                if not exists:
                    raise SqlError(3701, "Cannot drop the procedure '%s', because it does not exist or you do not have permission." % parts[-1])
                self.conn.execute('DELETE FROM __sa_modules WHERE type = ? AND schema = ? AND name = ? COLLATE NOCASE', ('P', sch, parts[-1]))
                return
            if verb == 'CREATE' and exists:
                raise SqlError(2714, "There is already an object named '%s' in the database." % parts[-1])
            as_i = next(k for k, t in enumerate(items) if is_w(t, 'AS') and k >= j and not (k > 0 and isinstance(items[k - 1], Tok) and items[k - 1].k == 'var'))
            plist = items[j:as_i]
            if len(plist) == 1 and isinstance(plist[0], Group):
                plist = list(plist[0])
            wi = next((k for k, t in enumerate(plist) if is_w(t, 'WITH')), len(plist))
            params = []
            for p in split_commas(plist[:wi]):
                if not p:
                    continue
                k = 2 if len(p) > 1 and is_w(p[1], 'AS') else 1
                typ = p[k].ident() + (render([p[k + 1]]).replace('max', '-1').replace('MAX', '-1') if k + 1 < len(p) and isinstance(p[k + 1], Group) else '')
                eq = next((m for m, t in enumerate(p) if is_op(t, '=')), None)
                params.append({'name': text[p[0].pos:p[0].end], 'type': typ, 'output': any(is_w(t, 'OUTPUT', 'OUT') for t in p),
                               'default': render(p[eq + 1:eq + 2]) if eq is not None else None})
            definition = text[toks[0].pos:toks[-1].end]
            if verb == 'ALTER':
                definition = 'CREATE' + definition[5:]
            body_pos = items[as_i].end
            self.conn.execute('DELETE FROM __sa_modules WHERE type = ? AND schema = ? AND name = ? COLLATE NOCASE', ('P', sch, parts[-1]))
            self.conn.execute('INSERT INTO __sa_modules VALUES (?, ?, ?, ?, ?)',
                              (sch, parts[-1], 'P', definition, json.dumps(params)))
            self.conn.execute('DELETE FROM __sa_modules WHERE type = ? AND schema = ? AND name = ? COLLATE NOCASE', ('B', sch, parts[-1]))
            self.conn.execute('INSERT INTO __sa_modules VALUES (?, ?, ?, ?, ?)', (sch, parts[-1], 'B', text[body_pos:toks[-1].end], '[]'))
            return
        raise SqlError(102, "Incorrect syntax near '%s'." % (toks[1].s if len(toks) > 1 else toks[0].s))

    def database_ddl(self, verb, name):
        path = db_path(name)
        if verb == 'CREATE':
            if os.path.exists(path) or name.lower() == 'master':
                raise SqlError(1801, "Database '%s' already exists. Choose a different database name." % name)
            sqlite3.connect(path).close()
        elif verb == 'DROP':
            if not os.path.exists(path):
                raise SqlError(3701, "Cannot drop the database '%s', because it does not exist or you do not have permission." % name)
            for _ in range(50):
                if cat_state(name).sessions == 0:
                    break
                time.sleep(0.05)
            if self.catalog.lower() == name.lower() or cat_state(name).sessions > 0:
                raise SqlError(3702, "Cannot drop database \"%s\" because it is currently in use." % name)
            os.remove(path)
            with STATES_LOCK:
                STATES.pop(name.lower(), None)

    def col_item(self, item):
        """One column definition or table constraint (token tree) -> SQLite text."""
        if not item:
            return None
        if is_w(item[0], 'CONSTRAINT', 'PRIMARY', 'FOREIGN', 'UNIQUE', 'CHECK'):
            toks = [t for t in item if not is_w(t, 'CLUSTERED', 'NONCLUSTERED')]
            k = next((m for m, t in enumerate(toks) if is_w(t, 'WITH') and m + 1 < len(toks) and isinstance(toks[m + 1], Group)), None)
            if k is not None:
                toks = toks[:k] + toks[k + 2:]
            k = next((m for m, t in enumerate(toks) if is_w(t, 'ON') and not is_w(toks[m + 1] if m + 1 < len(toks) else None, 'DELETE', 'UPDATE')), None)
            if k is not None:
                toks = toks[:k]
            return self.sql(toks)
        name = item[0].ident()
        base = item[1].ident()
        i, args = 2, None
        if i < len(item) and isinstance(item[i], Group):
            args = render(item[i]).replace('max', '-1').replace('MAX', '-1')
            i += 1
        rest, identity, seed = [], False, ''
        while i < len(item):
            t = item[i]
            if is_w(t, 'IDENTITY'):
                identity = True
                if i + 1 < len(item) and isinstance(item[i + 1], Group):
                    seed = render([item[i + 1]]).replace(' ', '')
                    i += 1
            elif is_w(t, 'COLLATE'):
                i += 1
            elif is_w(t, 'NOT') and i + 2 < len(item) and is_w(item[i + 1], 'FOR') and is_w(item[i + 2], 'REPLICATION'):
                i += 2
            elif is_w(t, 'ROWGUIDCOL', 'CLUSTERED', 'NONCLUSTERED', 'SPARSE', 'FILESTREAM'):
                pass
            else:
                rest.append(t)
            i += 1
        if identity:
            rest = [t for k, t in enumerate(rest) if not (is_w(t, 'NULL') or is_w(t, 'NOT') and k + 1 < len(rest) and is_w(rest[k + 1], 'NULL'))]
        typ = base + (' identity' if identity else '') + (args and '(' + args.replace(' ', '') + ')' if args and not (identity and seed) else '')
        if identity and seed:
            typ = base + ' identity' + seed
        coll = ' COLLATE SQLCI' if base.lower() in TEXT_TYPES and base.lower() != 'xml' else \
            ' COLLATE SQLDT' if base.lower() in ('datetime', 'smalldatetime', 'date', 'datetime2') else ''
        return '%s %s%s %s' % (dq(name).s, typ, coll, self.sql(rest))

    def create_table(self, parts, body):
        temp = parts[-1].startswith('#')
        tn = parts[-1] if temp else self.table_name(parts)
        if not temp and self.schemas().get(tn.split('.', 1)[0].lower()) is None:
            raise SqlError(2760, "The specified schema name \"%s\" either does not exist or you do not have permission to use it." % tn.split('.', 1)[0])
        if self.object_exists(tn):
            raise SqlError(2714, "There is already an object named '%s' in the database." % parts[-1])
        cols = [self.col_item(p) for p in split_commas(body)]
        self.run('CREATE %sTABLE "%s" (%s)' % ('TEMP ' if temp else '', tn, ', '.join(c for c in cols if c)), {})
        if not temp:
            self.ensure_identity(tn)

    def alter_table(self, tn, items):
        if not self.object_exists(tn):
            raise SqlError(4902, "Cannot find the object \"%s\" because it does not exist or you do not have permissions." % tn)
        i = 0
        while i < len(items) and is_w(items[i], 'WITH', 'CHECK', 'NOCHECK') and not is_w(items[i + 1] if i + 1 < len(items) else None, 'CONSTRAINT'):
            i += 1
        if is_w(items[i], 'CHECK', 'NOCHECK'):
            return
        op = items[i].up()
        specs = split_commas(items[i + 1:])
        if op == 'ADD':
            adds, defaults = [], []
            for s in specs:
                if is_w(s[0], 'COLUMN'):
                    s = s[1:]
                # A constraint name is an object name: SQL Server refuses one that its schema already holds.
                if is_w(s[0], 'CONSTRAINT'):
                    self.refresh_sys()
                    if self.conn.execute('SELECT 1 FROM temp."sys.objects" WHERE name = ? COLLATE NOCASE AND schema_id = (SELECT schema_id '
                                         'FROM temp."sys.objects" WHERE object_id = ?)', (s[1].ident(), self.obj_names.get(tn.lower()))).fetchone():
                        raise SqlError(2714, "There is already an object named '%s' in the database." % s[1].ident())
                d = next((k for k, t in enumerate(s) if is_w(t, 'DEFAULT')), None)
                f = next((k for k, t in enumerate(s) if is_w(t, 'FOR')), None)
                if d is not None and f is not None and (d == 0 or is_w(s[0], 'CONSTRAINT')):
                    defaults.append((s[f + 1].ident(), self.sql(s[:f])))
                else:
                    adds.append(self.col_item(s))
            return self.rebuild(tn, add=adds, defaults=defaults)
        if op == 'DROP':
            dcols, dcons = [], []
            for s in specs:
                if is_w(s[0], 'COLUMN'):
                    dcols += [t.ident() for t in s[1:]]
                elif is_w(s[0], 'CONSTRAINT'):
                    dcons.append(s[1].ident())
                else:
                    dcons.append(s[0].ident())
            return self.rebuild(tn, drop_cols=dcols, drop_cons=dcons)
        if op == 'ALTER' and is_w(items[i + 1], 'COLUMN'):
            return self.rebuild(tn, alter=self.col_item(items[i + 2:]))
        raise SqlError(102, "Incorrect syntax near '%s'." % items[i].s)

    def rebuild(self, tn, add=(), defaults=(), drop_cols=(), drop_cons=(), alter=None):
        """Changes a table the way SQLite can't with ALTER: a new table with the changed definition, the rows copied."""
        c = self.conn
        sql = c.execute("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = ?", (tn,)).fetchone()[0]
        items = table_items(sql)
        self.refresh_sys()
        for name in drop_cons:
            n0 = len(items)
            items = [it for it in items if not (CONS_RE.match(it) and unq(CONS_RE.match(it).group(1)).lower() == name.lower())]
            if len(items) == n0:
                oid = self.obj_names.get(tn.lower())
                kinds = dict((uw(r[0]).lower(), uw(r[5]).strip()) for r in c.execute('SELECT name, object_id, 0, 0, 0, type FROM temp."sys.objects" WHERE parent_object_id = ?', (oid,)))
                kind = kinds.get(name.lower())
                if kind == 'PK':
                    items = [it for it in items if not re.match(r'^PRIMARY\s+KEY', it, re.I)]
                    items = [re.sub(r'\s+PRIMARY\s+KEY\b(\s+(ASC|DESC))?', '', it, flags=re.I) if it.startswith('"') else it for it in items]
                elif kind == 'D':
                    col = c.execute('SELECT c.name FROM temp."sys.default_constraints" d JOIN temp."sys.columns" c ON c.object_id = d.parent_object_id '
                                    'AND c.column_id = d.parent_column_id WHERE d.name = ? AND d.parent_object_id = ?', (name, oid)).fetchone()
                    items = [re.sub(r'(CONSTRAINT\s+("(?:[^"]|"")*"|\S+)\s+)?DEFAULT\s+(\((?:[^()]|\([^()]*\))*\)|\'(?:[^\']|\'\')*\'|\S+)', '', it, flags=re.I)
                             if col and it.startswith('"') and unq(it.split(' ', 1)[0]).lower() == uw(col[0]).lower() else it for it in items]
                elif kind == 'F':
                    fcols = [uw(r[0]).lower() for r in c.execute(
                        'SELECT c.name FROM temp."sys.foreign_keys" f JOIN temp."sys.foreign_key_columns" k ON k.constraint_object_id = f.object_id '
                        'JOIN temp."sys.columns" c ON c.object_id = k.parent_object_id AND c.column_id = k.parent_column_id '
                        'WHERE f.name = ? AND f.parent_object_id = ? ORDER BY k.constraint_column_id', (name, oid))]
                    ref = r'REFERENCES\s+("(?:[^"]|"")*"|\S+)\s*(\([^)]*\))?(\s+ON\s+(DELETE|UPDATE)\s+(NO\s+ACTION|CASCADE|SET\s+NULL|SET\s+DEFAULT|RESTRICT))*'
                    items = [it for it in items if not (re.match(r'^FOREIGN\s+KEY', it, re.I) and
                                                        [unq(x).lower() for x in split_top(it[it.index('(') + 1:it.index(')')])] == fcols)]
                    items = [re.sub(ref, '', it, flags=re.I) if it.startswith('"') and [unq(it.split(' ', 1)[0]).lower()] == fcols else it
                             for it in items]
                else:
                    raise SqlError(3728, "'%s' is not a constraint." % name)
        for col in drop_cols:
            items = [it for it in items if not (it.startswith('"') and unq(it.split(' ', 1)[0]).lower() == col.lower())]
        if alter:
            name = unq(alter.split(' ', 1)[0]).lower()
            items = [alter if it.startswith('"') and unq(it.split(' ', 1)[0]).lower() == name else it for it in items]
        for col, d in defaults:
            items = [it + ' ' + d if it.startswith('"') and unq(it.split(' ', 1)[0]).lower() == col.lower() else it for it in items]
        cols = [it for it in items if it.startswith('"')]
        cons = [it for it in items if not it.startswith('"')]
        for a in add:
            (cons if not a.startswith('"') else cols).append(a)
        tmp = tn + '__rebuild'
        extras = [r[0] for r in c.execute("SELECT sql FROM sqlite_master WHERE tbl_name = ? AND type IN ('index', 'trigger') "
                                          "AND sql IS NOT NULL AND name NOT LIKE '__identity:%'", (tn,))]
        old = [r[1] for r in c.execute('PRAGMA table_info("%s")' % tn)]
        self.run('CREATE TABLE "%s" (%s)' % (tmp, ', '.join(cols + cons)), {})
        new = [r[1].lower() for r in c.execute('PRAGMA table_info("%s")' % tmp)]
        common = ', '.join('"%s"' % o for o in old if o.lower() in new)
        try:
            self.run('INSERT INTO "%s" (%s) SELECT %s FROM "%s"' % (tmp, common, common, tn), {})
        except SqlError:
            self.run('DROP TABLE "%s"' % tmp, {})
            raise SqlError(4901, "ALTER TABLE only allows columns to be added that can contain nulls, or have a DEFAULT "
                                 "definition specified, or the table being altered is empty.")
        self.run('DROP TABLE "%s"' % tn, {})
        self.run('ALTER TABLE "%s" RENAME TO "%s"' % (tmp, tn), {})
        for s in extras:
            self.run(s, {})
        self.ensure_identity(tn)

    # -- procedures
    def exec_stmt(self, items, out):
        i = 1
        ret = None
        if len(items) > 2 and isinstance(items[1], Tok) and items[1].k == 'var' and is_op(items[2], '='):
            ret, i = items[1].s.lstrip('@'), 3
        if isinstance(items[i], Group):
            return self.run_batch(uw(self.eval_expr(list(items[i]))), out)
        parts, j = name_chain(items, i)
        args = []
        for p in split_commas(items[j:]):
            if not p:
                continue
            name = None
            if len(p) > 2 and isinstance(p[0], Tok) and p[0].k == 'var' and is_op(p[1], '='):
                name, p = p[0].s, p[2:]
            p = [t for t in p if not is_w(t, 'OUTPUT', 'OUT')]
            val = None if is_w(p[0], 'DEFAULT') else uw(self.eval_expr(p))
            args.append((name, val))
        r = self.call(parts, args, out)
        if ret:
            self.vars[ret] = r

    def call(self, parts, args, out):
        """Runs a procedure by name with (name or None, value) arguments; returns its return status."""
        pname = parts[-1].lower()
        sysproc = (len(parts) == 1 or parts[-2].lower() in ('sys', 'dbo')) and pname.startswith('sp_')
        if sysproc and pname == 'sp_executesql':
            stmt = args[0][1] if args else ''
            vars = dict((n.lstrip('@').lower(), v) for n, v in args[2:] if n)
            return self.run_batch(stmt, out, vars)
        if sysproc and pname in ('sp_addextendedproperty', 'sp_updateextendedproperty', 'sp_dropextendedproperty'):
            return self.extprop(pname, args)
        if sysproc and pname == 'sp_spaceused':
            return self.spaceused(args, out)
        if len(parts) == 1:
            parts = ['dbo'] + parts
        row = self.conn.execute('SELECT m.params, b.definition FROM __sa_modules m JOIN __sa_modules b ON b.type = ? AND b.schema = m.schema '
                                'AND b.name = m.name WHERE m.type = ? AND m.schema = ? COLLATE NOCASE AND m.name = ? COLLATE NOCASE',
                                ('B', 'P', parts[-2], parts[-1])).fetchone()
        if row is None:
            raise SqlError(2812, "Could not find stored procedure '%s'." % '.'.join(parts))
        params = json.loads(row[0])
        vars = {}
        for k, p in enumerate(params):
            vars[p['name'].lstrip('@').lower()] = self.eval_expr(tree(tokenize(p['default']))) if p['default'] else None
        for k, (n, v) in enumerate(args):
            if n:
                vars[n.lstrip('@').lower()] = v
            elif k < len(params):
                vars[params[k]['name'].lstrip('@').lower()] = v
            else:
                raise SqlError(8144, "Procedure or function %s has too many arguments specified." % parts[-1])
        if self.fmtonly:
            sub = []
            self.run_batch(row[1], sub, vars)
            shapes = [e for e in sub if e[0] == 'rows']
            out.extend(shapes[-1:])
            return 0
        return self.run_batch(row[1], out, vars)

    def extprop(self, pname, args):
        names = ['@name', '@value', '@level0type', '@level0name', '@level1type', '@level1name', '@level2type', '@level2name']
        vals = dict((n, None) for n in names)
        for k, (n, v) in enumerate(args):
            vals[(n or names[k]).lower()] = v
        v = [vals[n] for n in names]
        key = 'SELECT rowid FROM __sa_extprops WHERE name = ? COLLATE NOCASE AND ' + ' AND '.join(
            'ifnull(%s, \'\') = ifnull(?, \'\') COLLATE NOCASE' % c for c in ('l0type', 'l0name', 'l1type', 'l1name', 'l2type', 'l2name'))
        found = self.conn.execute(key, [v[0]] + v[2:]).fetchone()
        if pname == 'sp_addextendedproperty':
            self.refresh_sys()
            if found:
                raise SqlError(15233, "Property cannot be added. Property '%s' already exists for '%s'." % (v[0], v[5] or v[3] or ''))
            if self.resolve_ep(v[2], v[3], v[4], v[5], v[6], v[7], self.catalog_tinfo(), self.catalog_mods(), None) is None:
                raise SqlError(15135, "Object is invalid. Extended properties are not permitted on '%s', or the object does not exist." % '.'.join(x for x in (v[3], v[5], v[7]) if x))
            self.conn.execute('INSERT INTO __sa_extprops VALUES (?,?,?,?,?,?,?,?)', [None if x is None else str(x) if k == 1 else x for k, x in enumerate(v)])
        elif not found:
            raise SqlError(15217, "Property cannot be updated or deleted. Property '%s' does not exist for '%s'." % (v[0], v[5] or v[3] or ''))
        elif pname == 'sp_updateextendedproperty':
            self.conn.execute('UPDATE __sa_extprops SET value = ? WHERE rowid = ?', (None if v[1] is None else str(v[1]), found[0]))
        else:
            self.conn.execute('DELETE FROM __sa_extprops WHERE rowid = ?', (found[0],))
        self.changed()
        return 0

    def catalog_tinfo(self):
        t = {}
        for full, oid in self.obj_names.items():
            cols = dict((uw(n).lower(), uw(i)) for n, i in self.conn.execute('SELECT name, column_id FROM temp."sys.columns" WHERE object_id = ?', (oid,)))
            t[full] = (oid, None, None, None, cols)
        return t

    def catalog_mods(self):
        m = {}
        for sch, name, params in self.conn.execute("SELECT schema, name, params FROM __sa_modules WHERE type = 'P'"):
            m[(sch + '.' + name).lower()] = (self.obj_names.get((sch + '.' + name).lower()), json.loads(params))
        return m

    def spaceused(self, args, out):
        if not args or args[0][1] is None:
            raise SqlError(15009, "The object '' does not exist in database '%s' or is invalid for this operation." % self.catalog)
        objname = args[0][1]
        tn = self.table_name(name_chain(tree(tokenize(objname)), 0)[0])
        if not self.conn.execute("SELECT 1 FROM sqlite_master WHERE type = 'table' AND name = ?", (tn,)).fetchone():
            raise SqlError(15009, "The object '%s' does not exist in database '%s' or is invalid for this operation." % (objname, self.catalog))
        cols = [r[1] for r in self.conn.execute('PRAGMA table_info("%s")' % tn)]
        size = ' + '.join('ifnull(length(CAST("%s" AS BLOB)), 0)' % c for c in cols) or '0'
        nrows, nbytes = self.conn.execute('SELECT count(*), ifnull(sum(%s), 0) FROM "%s"' % (size, tn)).fetchone()
        nidx = len(self.conn.execute('PRAGMA index_list("%s")' % tn).fetchall())
        data = 8 * math.ceil((nbytes + 11 * nrows) / 8060.0)
        index = 8 * nidx * max(1, math.ceil(nrows * 16 / 8060.0)) if nrows else 0
        unused = 8 if nrows else 0
        name = tn.split('.', 1)[1]
        cols = [Col('name', 'nvarchar', 128), Col('rows', 'char', 20), Col('reserved', 'varchar', 18), Col('data', 'varchar', 18),
                Col('index_size', 'varchar', 18), Col('unused', 'varchar', 18)]
        out.append(('rows', cols, [[name, str(nrows).ljust(20), '%d KB' % (data + index + unused), '%d KB' % data,
                                    '%d KB' % index, '%d KB' % unused]]))
        return 0

    def view_info(self, items):
        """The declared types of a SELECT's result columns (via a temporary view), and its first row."""
        sql = self.sql(items)
        text = ' '.join('NULL' if t.k == 'var' else t.s for t in tokenize(sql))
        c = self.conn
        c.execute('DROP VIEW IF EXISTS temp.__shape')
        try:
            c.execute('CREATE TEMP VIEW __shape AS ' + text)
            return c.execute('PRAGMA temp.table_info(__shape)').fetchall(), c.execute('SELECT * FROM temp.__shape LIMIT 1').fetchone()
        except sqlite3.Error as e:
            raise map_error(e, sql)
        finally:
            c.execute('DROP VIEW IF EXISTS temp.__shape')

    def agg_type(self, fn, arg, rest):
        try:
            info, row = self.view_info([Tok('word', 'SELECT')] + arg + rest)
        except SqlError:
            return None
        if not info or not info[0][2]:
            return None
        col = col_from_decl('', info[0][2])
        if fn in ('SUM', 'AVG') and col.base in ('tinyint', 'smallint', 'bit'):
            col = Col('', 'int')
        col.identity = False
        return col

    def shape(self, items):
        """SET FMTONLY ON: the result columns of a SELECT, without rows."""
        info, vals = self.view_info(items)
        hints = sel_item_hints(items, self.agg_type)
        cols = []
        for k, (cid, name, decl, nn, df, pk) in enumerate(info):
            if decl:
                col = col_from_decl(name, decl)
            elif k < len(hints) and hints[k]:
                col = hints[k]
                col.name = name
            else:
                col = value_col(name, [vals[k]] if vals else [])
            if not NAME_RE.match(name):
                col.name = ''
            cols.append(col)
        return ('rows', cols, [])

    # -- transactions
    def begin(self, out):
        self.conn.execute('BEGIN')
        self.txid = next(TX_IDS)
        out.append(('env_tx', 8, self.txid))

    def commit(self, out):
        self.conn.execute('COMMIT')
        out.append(('env_tx', 9, self.txid))

    def rollback(self, out):
        self.conn.execute('ROLLBACK')
        self.sys_key = None
        out.append(('env_tx', 10, self.txid))


def map_error(e, sql):
    m = str(e)
    r = re.match(r'no such table: (?:main\.|temp\.)?(.*)', m)
    if r:
        return SqlError(208, "Invalid object name '%s'." % r.group(1))
    r = re.match(r'no such column: (.*)', m)
    if r:
        return SqlError(207, "Invalid column name '%s'." % r.group(1).split('.')[-1])
    r = re.match(r'(?:table|index) (.*) already exists', m)
    if r:
        return SqlError(2714, "There is already an object named '%s' in the database." % r.group(1).strip('"'))
    r = re.match(r'UNIQUE constraint failed: (.*)', m)
    if r:
        return SqlError(2627, "Violation of PRIMARY KEY or UNIQUE KEY constraint. Cannot insert duplicate key (%s)." % r.group(1))
    r = re.match(r'NOT NULL constraint failed: (.*)', m)
    if r:
        return SqlError(515, "Cannot insert the value NULL into column '%s'; column does not allow nulls. INSERT fails." % r.group(1).split('.')[-1])
    r = re.match(r'near "(.*)": syntax error', m)
    if r:
        return SqlError(102, "Incorrect syntax near '%s'." % r.group(1))
    r = re.match(r'no such function: (.*)', m)
    if r:
        return SqlError(195, "'%s' is not a recognized built-in function name." % r.group(1))
    return SqlError(50000, m)


NAME_RE = re.compile(r'^[A-Za-z_@#][^()\' ]*$')


def value_col(name, values):
    vs = [uw(v) if not isinstance(v, TV) else v for v in values if v is not None]
    tv = next((v for v in vs if isinstance(v, TV)), None)
    if tv is not None:
        return Col(name, tv.t, 4000 if tv.t in ('nvarchar', 'nchar', 'sysname', 'ntext', 'xml', 'sql_variant') else
                   8000 if tv.t in TEXT_TYPES or tv.t in ('varbinary', 'binary', 'image') else None,
                   *((38, 10) if tv.t in ('decimal', 'numeric') else ()))
    v = vs[0] if vs else None
    if any(isinstance(x, float) for x in vs) and all(isinstance(x, (int, float)) for x in vs):
        return Col(name, 'float')
    if isinstance(v, bool):
        return Col(name, 'bit')
    if isinstance(v, int):
        return Col(name, 'int' if all(-2 ** 31 <= x < 2 ** 31 for x in vs if isinstance(x, int)) else 'bigint')
    if isinstance(v, float):
        return Col(name, 'float')
    if isinstance(v, decimal.Decimal):
        return Col(name, 'decimal', 38, 10)
    if isinstance(v, bytes):
        return Col(name, 'varbinary', 8000)
    return Col(name, 'nvarchar', 4000)


def result_event(cur, hints):
    rows = [list(r) for r in cur.fetchall()]
    cols = []
    for k, d in enumerate(cur.description or []):
        name = re.sub(r':\d+$', '', d[0])
        hinted = k < len(hints) and hints[k] is not None
        col = hints[k] if hinted else value_col(name, [r[k] for r in rows])
        col.name = name if NAME_RE.match(name) else ''
        if col.base in ('nvarchar', 'nchar', 'varchar', 'char', 'varbinary', 'binary', 'sysname', 'sql_variant', 'ntext', 'text', 'xml', 'image'):
            if col.base == 'sysname':
                col.base, col.maxlen = 'nvarchar', 256
            if col.base in ('sql_variant', 'ntext', 'xml'):
                col.base, col.maxlen = 'nvarchar', 8000
            if col.base == 'text':
                col.base, col.maxlen = 'varchar', 8000
            if col.base == 'image':
                col.base, col.maxlen = 'varbinary', 8000
            if col.base in ('nchar', 'char', 'binary'):
                col.base = {'nchar': 'nvarchar', 'char': 'varchar', 'binary': 'varbinary'}[col.base]
            longest = max([len(enc_val(col, uw(r[k]))) for r in rows if r[k] is not None] + [0])
            col.maxlen = -1 if longest > 8000 else 8000
        if col.base in ('decimal', 'numeric', 'money', 'smallmoney'):
            col.base = 'decimal'
            scales = [max(0, -decimal.Decimal(str(uw(r[k]))).as_tuple().exponent) for r in rows if r[k] is not None]
            col.scale = min(max(scales + [col.scale if hinted and col.scale < 38 else 0]), 18)
            col.prec, col.maxlen = 38, 17
        cols.append(col)
    return ('rows', cols, rows)


# ---------------------------------------------------------------- built-in functions

def _datetime(v):
    v = uw(v)
    if v is None:
        return None
    s = str(v).replace('T', ' ')
    for f in ('%Y-%m-%d %H:%M:%S.%f', '%Y-%m-%d %H:%M:%S', '%Y-%m-%d %H:%M', '%Y-%m-%d', '%Y%m%d'):
        try:
            return datetime.datetime.strptime(s[:26], f)
        except ValueError:
            pass
    raise SqlError(241, 'Conversion failed when converting date and/or time from character string.')


def _plus(s, a, b):
    if a is None or b is None:
        return None
    if isinstance(a, str) and isinstance(b, str) or isinstance(a, bytes) and isinstance(b, bytes):
        return a + b
    if isinstance(a, str) or isinstance(b, str):
        try:
            return float(a) + float(b) if '.' in str(a) + str(b) else int(a) + int(b)
        except ValueError:
            return str(a) + str(b)
    return a + b


def _serverproperty(s, name):
    return {'productversion': VERSION, 'productlevel': 'RTM', 'edition': 'Developer Edition (64-bit)',
            'editionid': -2117995310, 'engineedition': 3, 'servername': SERVER_NAME, 'machinename': SERVER_NAME,
            'instancename': None, 'collation': COLLATION_NAME, 'isintegratedsecurityonly': 0,
            'isclustered': 0, 'isfulltextinstalled': 0}.get(str(name).lower())


def _object_id(s, name, typ=None):
    parts = name_chain(tree(tokenize(name)), 0)[0]
    if not parts:
        return None
    if len(parts) == 1:
        parts = ['dbo'] + parts
    sch = s.schemas().get(parts[-2].lower(), parts[-2])
    return s.obj_names.get((sch + '.' + parts[-1]).lower()) if hasattr(s, 'obj_names') else None


def _object_name(s, oid, dbid=None):
    for n, i in getattr(s, 'obj_names', {}).items():
        if i == oid:
            r = s.conn.execute('SELECT name FROM temp."sys.objects" WHERE object_id = ?', (oid,)).fetchone()
            return uw(r[0]) if r else n.split('.', 1)[1]
    return None


def _schema_name(s, sid=1):
    for n, i in s.schema_ids().items():
        if i == sid:
            return s.schemas()[n]
    return None


def _datepart(s, part, d):
    d = _datetime(d)
    if d is None:
        return None
    part = part.lower()
    return {'year': d.year, 'yy': d.year, 'yyyy': d.year, 'month': d.month, 'mm': d.month, 'm': d.month, 'day': d.day,
            'dd': d.day, 'd': d.day, 'hour': d.hour, 'hh': d.hour, 'minute': d.minute, 'mi': d.minute, 'n': d.minute,
            'second': d.second, 'ss': d.second, 's': d.second, 'millisecond': d.microsecond // 1000, 'ms': d.microsecond // 1000,
            'dayofyear': d.timetuple().tm_yday, 'dy': d.timetuple().tm_yday, 'weekday': (d.weekday() + 1) % 7 + 1,
            'dw': (d.weekday() + 1) % 7 + 1, 'quarter': (d.month - 1) // 3 + 1, 'qq': (d.month - 1) // 3 + 1}[part]


def _dateadd(s, part, n, d):
    d = _datetime(d)
    if d is None or n is None:
        return None
    part = part.lower()
    if part in ('year', 'yy', 'yyyy', 'month', 'mm', 'm'):
        months = d.month - 1 + int(n) * (12 if part.startswith('y') else 1)
        y, mo = d.year + months // 12, months % 12 + 1
        import calendar
        d = d.replace(year=y, month=mo, day=min(d.day, calendar.monthrange(y, mo)[1]))
    else:
        unit = {'day': 'days', 'dd': 'days', 'd': 'days', 'hour': 'hours', 'hh': 'hours', 'minute': 'minutes', 'mi': 'minutes',
                'second': 'seconds', 'ss': 'seconds', 'millisecond': 'milliseconds', 'ms': 'milliseconds', 'week': 'weeks', 'wk': 'weeks'}[part]
        d = d + datetime.timedelta(**{unit: int(n)})
    return d.strftime('%Y-%m-%d %H:%M:%S.%f')[:23]


def _datediff(s, part, a, b):
    a, b = _datetime(a), _datetime(b)
    if a is None or b is None:
        return None
    part = part.lower()
    if part in ('year', 'yy', 'yyyy'):
        return b.year - a.year
    if part in ('month', 'mm', 'm'):
        return (b.year - a.year) * 12 + b.month - a.month
    if part in ('day', 'dd', 'd'):
        return (b.date() - a.date()).days
    secs = (b - a).total_seconds()
    return int(secs // {'hour': 3600, 'hh': 3600, 'minute': 60, 'mi': 60, 'second': 1, 'ss': 1}.get(part, 1))


def _charindex(s, a, b, start=1):
    if a is None or b is None:
        return None
    return str(b).lower().find(str(a).lower(), max(int(start or 1), 1) - 1) + 1


FUNCS = [
    ('__plus', 2, _plus),
    ('__len', 1, lambda s, a: None if a is None else len(str(a).rstrip(' '))),
    ('__datalength', 1, lambda s, a: None if a is None else len(a) if isinstance(a, bytes) else len(str(a).encode('utf-16-le'))),
    ('__getdate', 0, lambda s: fmt_dt(datetime.datetime.now())),
    ('__newid', 0, lambda s: str(uuid.uuid4()).upper()),
    ('__charindex', 2, _charindex), ('__charindex', 3, _charindex),
    ('__serverproperty', 1, _serverproperty),
    ('__db_name', 0, lambda s: s.catalog),
    ('__db_name', 1, lambda s, i: (list_catalogs() + [None] * 99)[0 if i == 1 else i - 4] if i and (i == 1 or i >= 5) else None),
    ('__db_id', 0, lambda s: _db_id(s, s.catalog)), ('__db_id', 1, lambda s, n: _db_id(s, n)),
    ('__object_id', 1, _object_id), ('__object_id', 2, _object_id),
    ('__object_name', 1, _object_name), ('__object_name', 2, _object_name),
    ('__schema_name', 0, _schema_name), ('__schema_name', 1, _schema_name),
    ('__schema_id', 0, lambda s: 1), ('__schema_id', 1, lambda s, n: s.schema_ids().get(str(n).lower())),
    ('__scope_identity', 0, lambda s: uw(s.scope_identity)),
    ('__ident_current', 1, lambda s, n: uw(s.scope_identity)),
    ('__user_name', 0, lambda s: 'dbo'), ('__user_name', 1, lambda s, i: 'dbo'),
    ('__left', 2, lambda s, a, n: None if a is None else a[:int(n)]),
    ('__right', 2, lambda s, a, n: None if a is None else (a[-int(n):] if int(n) else '')),
    ('__quotename', 1, lambda s, a: None if a is None else '[' + a.replace(']', ']]') + ']'),
    ('__quotename', 2, lambda s, a, q: None if a is None else q + a.replace(q, q + q) + q if q != '[' else '[' + a.replace(']', ']]') + ']'),
    ('__ceiling', 1, lambda s, a: None if a is None else math.ceil(a)),
    ('__floor', 1, lambda s, a: None if a is None else math.floor(a)),
    ('__replicate', 2, lambda s, a, n: None if a is None else a * int(n)),
    ('__space', 1, lambda s, n: ' ' * int(n)),
    ('__year', 1, lambda s, d: _datepart(s, 'year', d)), ('__month', 1, lambda s, d: _datepart(s, 'month', d)),
    ('__day', 1, lambda s, d: _datepart(s, 'day', d)),
    ('__square', 1, lambda s, a: None if a is None else a * a), ('__power', 2, lambda s, a, b: None if a is None else a ** b),
    ('__reverse', 1, lambda s, a: None if a is None else a[::-1]), ('__str', 1, lambda s, a: None if a is None else str(a).rjust(10)),
    ('__datepart', 2, _datepart), ('__datename', 2, lambda s, p, d: str(_datepart(s, p, d))),
    ('__dateadd', 3, _dateadd), ('__datediff', 3, _datediff),
]


def _db_id(s, name):
    names = [n.lower() for n in list_catalogs()]
    if name is None or str(name).lower() not in names:
        return None
    k = names.index(str(name).lower())
    return 1 if k == 0 else k + 4


# ---------------------------------------------------------------- TDS encoding

def bvar(s):
    b = (s or '').encode('utf-16-le')
    return bytes([len(b) // 2]) + b


def usvar(s):
    b = (s or '').encode('utf-16-le')
    return struct.pack('<H', len(b) // 2) + b


def done(tok, status, count=0, cmd=0xc1):
    return bytes([tok]) + struct.pack('<HHQ', status, cmd, count)


def envchange(typ, new, old):
    b = bytes([typ]) + new + old
    return b'\xe3' + struct.pack('<H', len(b)) + b


def error_token(num, msg, cls=16, proc=''):
    b = struct.pack('<iBB', num, 1, cls) + usvar(msg) + bvar(SERVER_NAME) + bvar(proc) + struct.pack('<i', 1)
    return b'\xaa' + struct.pack('<H', len(b)) + b


def plp(data):
    if data is None:
        return b'\xff' * 8
    return struct.pack('<Q', len(data)) + (struct.pack('<I', len(data)) + data if data else b'') + b'\x00\x00\x00\x00'


def type_info(c):
    b = c.base
    if b in ('int', 'bigint', 'smallint', 'tinyint'):
        return bytes([0x26, {'int': 4, 'bigint': 8, 'smallint': 2, 'tinyint': 1}[b]])
    if b == 'bit':
        return b'\x68\x01'
    if b in ('float', 'real'):
        return bytes([0x6D, 8 if b == 'float' else 4])
    if b in ('decimal', 'numeric', 'money', 'smallmoney'):
        return bytes([0x6A, 17, 38, c.scale if b in ('decimal', 'numeric') else 4])
    if b in ('datetime', 'smalldatetime', 'date', 'datetime2', 'time'):
        return b'\x6f\x08'
    if b == 'uniqueidentifier':
        return b'\x24\x10'
    if b in ('varbinary', 'binary', 'image', 'timestamp'):
        return bytes([0xA5]) + struct.pack('<H', 0xFFFF if c.maxlen == -1 else min(max(c.maxlen, 1), 8000))
    code = {'nvarchar': 0xE7, 'nchar': 0xE7, 'sysname': 0xE7, 'ntext': 0xE7, 'xml': 0xE7, 'sql_variant': 0xE7,
            'varchar': 0xA7, 'char': 0xA7, 'text': 0xA7}.get(b, 0xE7)
    ml = 0xFFFF if c.maxlen == -1 or b in ('ntext', 'text', 'xml') else min(max(c.maxlen, 2), 8000)
    return bytes([code]) + struct.pack('<H', ml) + COLLATION


def enc_val(c, v):
    b = c.base
    if b in ('varchar', 'char', 'text'):
        return str(v).encode('cp1252', 'replace')
    if b in ('varbinary', 'binary', 'image', 'timestamp'):
        return v if isinstance(v, bytes) else str(v).encode('utf-8')
    return str(v).encode('utf-16-le')


def value_bytes(c, v):
    v = uw(v) if not isinstance(v, decimal.Decimal) and not (isinstance(v, TV) and isinstance(v.v, decimal.Decimal)) else (v.v if isinstance(v, TV) else v)
    b = c.base
    if b in ('int', 'bigint', 'smallint', 'tinyint', 'bit'):
        if v is None:
            return b'\x00'
        try:
            v = int(float(v)) if not isinstance(v, int) else v
        except (TypeError, ValueError):
            raise SqlError(245, "Conversion failed when converting the value '%s' to data type %s." % (v, b))
        if b == 'bit':
            return b'\x01' + bytes([1 if v else 0])
        fmt = {'int': '<i', 'bigint': '<q', 'smallint': '<h', 'tinyint': '<B'}[b]
        return bytes([struct.calcsize(fmt)]) + struct.pack(fmt, v)
    if b in ('float', 'real'):
        return b'\x00' if v is None else (b'\x08' + struct.pack('<d', float(v)) if b == 'float' else b'\x04' + struct.pack('<f', float(v)))
    if b in ('decimal', 'numeric', 'money', 'smallmoney'):
        if v is None:
            return b'\x00'
        scale = c.scale if b in ('decimal', 'numeric') else 4
        n = int(decimal.Decimal(str(v)).scaleb(scale).to_integral_value(decimal.ROUND_HALF_UP))
        return b'\x11' + bytes([1 if n >= 0 else 0]) + abs(n).to_bytes(16, 'little')
    if b in ('datetime', 'smalldatetime', 'date', 'datetime2', 'time'):
        if v is None:
            return b'\x00'
        d = _datetime(v) if b != 'time' else _datetime('1900-01-01 ' + str(v))
        delta = d - datetime.datetime(1900, 1, 1)
        secs = delta.seconds + delta.microseconds / 1e6
        return b'\x08' + struct.pack('<iI', delta.days, int(round(secs * 300)))
    if b == 'uniqueidentifier':
        if v is None:
            return b'\x00'
        return b'\x10' + (uuid.UUID(str(v)).bytes_le if not isinstance(v, bytes) else v)
    data = None if v is None else enc_val(c, v)
    if c.maxlen == -1 or b in ('ntext', 'text', 'xml'):
        return plp(data)
    if data is None:
        return b'\xff\xff'
    return struct.pack('<H', len(data)) + data


def colmetadata(cols):
    out = b'\x81' + struct.pack('<H', len(cols))
    for c in cols:
        out += struct.pack('<IH', 0, 0x0009 if c.nullable else 0x0008) + type_info(c) + bvar(c.name)
    return out


def encode_events(events, inproc):
    """Events -> TDS tokens; returns (bytes, had_error)."""
    out, err = [], False
    dtok = 0xFF if inproc else 0xFD
    for e in events:
        if e[0] == 'rows':
            cols, rows = e[1], e[2]
            out.append(colmetadata(cols))
            for r in rows:
                out.append(b'\xd1' + b''.join(value_bytes(c, v) for c, v in zip(cols, r)))
            out.append(done(dtok, 0x11, len(rows)))
        elif e[0] == 'count':
            out.append(done(dtok, 0x11, max(e[1], 0), e[2]))
        elif e[0] == 'env_tx':
            desc = b'\x08' + struct.pack('<Q', e[2])
            out.append(envchange(e[1], desc, b'\x00') if e[1] == 8 else envchange(e[1], b'\x00', desc))
        elif e[0] == 'env_db':
            out.append(envchange(1, bvar(e[1]), bvar(e[2])))
        elif e[0] == 'error':
            out.append(error_token(e[1], e[2]))
            err = True
    return b''.join(out), err


# ---------------------------------------------------------------- TDS decoding (RPC parameters)

def u16(b, p):
    return struct.unpack_from('<H', b, p)[0]


def u32(b, p):
    return struct.unpack_from('<I', b, p)[0]


def read_typeinfo(b, p):
    t = b[p]
    p += 1
    fixed = {0x30: 1, 0x32: 1, 0x34: 2, 0x38: 4, 0x7F: 8, 0x3E: 8, 0x3B: 4, 0x3D: 8, 0x3A: 4, 0x3C: 8, 0x7A: 4, 0x1F: 0}
    if t in fixed:
        return {'t': t, 'fixed': fixed[t]}, p
    if t in (0x26, 0x68, 0x6D, 0x6E, 0x6F, 0x24):
        return {'t': t, 'size': b[p]}, p + 1
    if t in (0x6A, 0x6C):
        return {'t': t, 'size': b[p], 'prec': b[p + 1], 'scale': b[p + 2]}, p + 3
    if t == 0x28:
        return {'t': t}, p
    if t in (0x29, 0x2A, 0x2B):
        return {'t': t, 'scale': b[p]}, p + 1
    if t in (0xE7, 0xEF, 0xA7, 0xAF):
        return {'t': t, 'max': u16(b, p)}, p + 7
    if t in (0xA5, 0xAD):
        return {'t': t, 'max': u16(b, p)}, p + 2
    if t in (0x23, 0x63):
        return {'t': t, 'long': True}, p + 9
    if t in (0x22, 0x62):
        return {'t': t, 'long': True}, p + 4
    if t == 0xF1:
        has = b[p]
        p += 1
        if has:
            p += 1 + 2 * b[p]
            p += 1 + 2 * b[p]
            p += 2 + 2 * u16(b, p)
        return {'t': t, 'max': 0xFFFF}, p
    raise SqlError(8009, 'The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. '
                         'Unsupported data type 0x%02X.' % t)


def read_plp(b, p):
    total = struct.unpack_from('<Q', b, p)[0]
    p += 8
    if total == 0xFFFFFFFFFFFFFFFF:
        return None, p
    data = b''
    while True:
        n = u32(b, p)
        p += 4
        if n == 0:
            break
        data += b[p:p + n]
        p += n
    return data, p


def decode_scalar(t, data, ti):
    if t in (0x26, 0x30, 0x34, 0x38, 0x7F):
        return int.from_bytes(data, 'little', signed=len(data) > 1)
    if t in (0x68, 0x32):
        return int(data[0] != 0)
    if t in (0x6D, 0x3E, 0x3B):
        return struct.unpack('<d' if len(data) == 8 else '<f', data)[0]
    if t in (0x6E, 0x3C, 0x7A):
        n = (struct.unpack('<i', data[:4])[0] << 32 | struct.unpack('<I', data[4:])[0]) if len(data) == 8 else struct.unpack('<i', data)[0]
        return decimal.Decimal(n).scaleb(-4)
    if t in (0x6A, 0x6C):
        n = int.from_bytes(data[1:], 'little')
        return decimal.Decimal(n if data[0] else -n).scaleb(-ti['scale'])
    if t in (0x6F, 0x3D, 0x3A):
        if len(data) == 8:
            days, ticks = struct.unpack('<iI', data)
            return fmt_dt(datetime.datetime(1900, 1, 1) + datetime.timedelta(days=days, milliseconds=round(ticks * 10 / 3.0)))
        else:
            days, mins = struct.unpack('<HH', data)
            d = datetime.datetime(1900, 1, 1) + datetime.timedelta(days=days, minutes=mins)
        return d.strftime('%Y-%m-%d %H:%M:%S.%f')[:23]
    if t == 0x24:
        return str(uuid.UUID(bytes_le=bytes(data))).upper()
    if t in (0x28, 0x2A, 0x2B, 0x29):
        if t == 0x29:
            ticks = int.from_bytes(data, 'little')
            return str(datetime.timedelta(seconds=ticks / 10.0 ** ti['scale']))
        dpart = data[-3:] if t == 0x2A or t == 0x28 else data[-5:-2]
        d = datetime.datetime(1, 1, 1) + datetime.timedelta(days=int.from_bytes(dpart, 'little'))
        if t != 0x28:
            ticks = int.from_bytes(data[:len(data) - 3 - (2 if t == 0x2B else 0)], 'little')
            d += datetime.timedelta(seconds=ticks / 10.0 ** ti['scale'])
        return d.strftime('%Y-%m-%d %H:%M:%S.%f')[:23]
    if t in (0xE7, 0xEF, 0x63, 0xF1):
        return bytes(data).decode('utf-16-le')
    if t in (0xA7, 0xAF, 0x23):
        return bytes(data).decode('cp1252', 'replace')
    return bytes(data)


def read_value(b, p, ti):
    t = ti['t']
    if 'fixed' in ti:
        return decode_scalar(t, b[p:p + ti['fixed']], ti), p + ti['fixed']
    if t in (0x26, 0x68, 0x6D, 0x6E, 0x6F, 0x24, 0x6A, 0x6C, 0x28, 0x29, 0x2A, 0x2B):
        n = b[p]
        return (None if n == 0 else decode_scalar(t, b[p + 1:p + 1 + n], ti)), p + 1 + n
    if t in (0xE7, 0xEF, 0xA7, 0xAF, 0xA5, 0xAD, 0xF1):
        if ti['max'] == 0xFFFF:
            data, p = read_plp(b, p)
        else:
            n = u16(b, p)
            p += 2
            data, p = (None, p) if n == 0xFFFF else (b[p:p + n], p + n)
        return (None if data is None else decode_scalar(t, data, ti)), p
    if t == 0x62:
        n = u32(b, p)
        p += 4
        if n == 0:
            return None, p
        base, props = b[p], b[p + 1]
        sub = {'t': base, 'scale': b[p + 3] if base in (0x6A, 0x6C) else 0}
        data = b[p + 2 + props:p + n]
        return decode_scalar(base, data, sub), p + n
    n = u32(b, p)
    p += 4
    return (None if n == 0xFFFFFFFF else decode_scalar(t, b[p:p + n], ti)), p + (0 if n == 0xFFFFFFFF else n)


PROC_IDS = {10: 'sp_executesql', 1: 'sp_cursor', 11: 'sp_prepare', 12: 'sp_execute', 13: 'sp_prepexec', 15: 'sp_unprepare'}


def parse_rpc(body):
    p = u32(body, 0)
    nl = u16(body, p)
    p += 2
    if nl == 0xFFFF:
        name = PROC_IDS.get(u16(body, p), str(u16(body, p)))
        p += 2
    else:
        name = body[p:p + 2 * nl].decode('utf-16-le')
        p += 2 * nl
    p += 2
    params = []
    while p < len(body) and body[p] not in (0x80, 0xFF, 0xFE):
        ln = body[p]
        pname = body[p + 1:p + 1 + 2 * ln].decode('utf-16-le')
        p += 1 + 2 * ln
        flags = body[p]
        p += 1
        ti, p = read_typeinfo(body, p)
        val, p = read_value(body, p, ti)
        params.append((pname or None, val, flags, ti))
    return name, params


TI_BASE = {0x68: 'bit', 0x6D: 'float', 0x6A: 'decimal', 0x6C: 'decimal', 0x6F: 'datetime', 0x24: 'uniqueidentifier',
           0xE7: 'nvarchar', 0xEF: 'nvarchar', 0xA7: 'varchar', 0xAF: 'varchar', 0xA5: 'varbinary', 0xAD: 'varbinary',
           0x62: 'nvarchar', 0x63: 'nvarchar', 0x23: 'varchar', 0x22: 'varbinary', 0x28: 'datetime', 0x2A: 'datetime', 0x6E: 'money'}


def retval_token(ordinal, name, ti, value):
    """RETURNVALUE: an output parameter's value after an RPC."""
    t = ti['t']
    base = {1: 'tinyint', 2: 'smallint', 4: 'int', 8: 'bigint'}.get(ti.get('size'), 'int') if t == 0x26 else TI_BASE.get(t, 'nvarchar')
    col = Col(name, base)
    if base in ('nvarchar', 'varchar', 'varbinary'):
        col.maxlen = -1 if ti.get('max', 0) == 0xFFFF or t in (0x62, 0x63, 0x23, 0x22) else ti['max']
    if base == 'decimal':
        col.scale = ti.get('scale', 0)
    return b'\xac' + struct.pack('<H', ordinal) + bvar(name) + b'\x01' + struct.pack('<IH', 0, 0x0009) + type_info(col) + value_bytes(col, value)


# ---------------------------------------------------------------- the TCP server

class Client(threading.Thread):
    def __init__(self, sock):
        threading.Thread.__init__(self)
        self.daemon = True
        self.sock = sock
        self.sess = Session()
        self.packet_size = 4096

    def recv_exact(self, n):
        data = b''
        while len(data) < n:
            d = self.sock.recv(n - len(data))
            if not d:
                raise ConnectionError()
            data += d
        return data

    def read_msg(self):
        body, first_status, typ = b'', None, None
        while True:
            hdr = self.recv_exact(8)
            typ, status, ln = hdr[0], hdr[1], struct.unpack('>H', hdr[2:4])[0]
            if first_status is None:
                first_status = status
            body += self.recv_exact(ln - 8)
            if status & 1:
                return typ, first_status, body

    def send(self, payload, typ=0x04):
        size = self.packet_size - 8
        chunks = [payload[i:i + size] for i in range(0, len(payload), size)] or [b'']
        out = b''
        for k, ch in enumerate(chunks):
            out += struct.pack('>BBHHBB', typ, 1 if k == len(chunks) - 1 else 0, len(ch) + 8, 52, (k + 1) % 256, 0) + ch
        self.sock.sendall(out)

    def run(self):
        try:
            while True:
                typ, status, body = self.read_msg()
                reset = b''
                if status & 0x18:
                    if status & 0x08:
                        self.sess.reset()
                    else:
                        self.sess.fmtonly = self.sess.nocount = False
                    reset = envchange(18, b'\x00', b'\x00')
                if typ == 0x12:
                    self.send(self.prelogin())
                elif typ == 0x10:
                    self.send(self.login(body))
                elif typ == 0x01:
                    hl = u32(body, 0)
                    self.send(reset + self.respond(lambda out: self.sess.run_batch(body[hl:].decode('utf-16-le'), out), False))
                elif typ == 0x03:
                    self.send(reset + self.rpc(body))
                elif typ == 0x0E:
                    self.send(reset + self.tm(body))
                elif typ == 0x06:
                    self.send(done(0xFD, 0x20))
                else:
                    self.send(done(0xFD, 0))
        except (ConnectionError, OSError):
            pass
        finally:
            try:
                self.sess.close()
                self.sock.close()
            except Exception:
                pass

    def prelogin(self):
        opts = [(0, bytes([10, 50, 0x06, 0x40, 0, 0])), (1, b'\x02'), (2, b'\x00'), (3, b'\x00\x00\x00\x00'), (4, b'\x00')]
        off, head, data = len(opts) * 5 + 1, b'', b''
        for t, v in opts:
            head += struct.pack('>BHH', t, off + len(data), len(v))
            data += v
        return head + b'\xff' + data

    def login(self, body):
        self.packet_size = max(512, min(struct.unpack_from('<I', body, 8)[0] or 4096, 32767))
        doff, dlen = struct.unpack_from('<HH', body, 68)
        db = body[doff:doff + 2 * dlen].decode('utf-16-le') or 'master'
        try:
            self.sess.open(db)
        except SqlError as e:
            return error_token(e.number, e.message if hasattr(e, 'message') else str(e), 14) + done(0xFD, 0x02)
        ack = bytes([1, 0x74, 0, 0, 4]) + bvar('Microsoft SQL Server') + bytes([10, 50, 0x06, 0x40])
        ps = str(self.packet_size)
        return (envchange(1, bvar(self.sess.catalog), bvar('master')) + envchange(7, bytes([5]) + COLLATION, b'\x00') +
                envchange(4, bvar(ps), bvar(ps)) + b'\xad' + struct.pack('<H', len(ack)) + ack + done(0xFD, 0))

    def respond(self, work, inproc, outputs=None):
        events, ret = [], 0
        try:
            ret = work(events) or 0
        except SqlError as e:
            events.append(('error', e.number, str(e)))
            ret = -6
        except (sqlite3.Error, KeyError, ValueError, IndexError, StopIteration, TypeError, AttributeError) as e:
            events.append(('error', 50000, 'Stand-in could not run this statement: %s: %s' % (type(e).__name__, e)))
            ret = -6
        data, err = encode_events(events, inproc)
        if inproc:
            return data + b'\x79' + struct.pack('<i', ret) + (outputs() if outputs and not err else b'') + done(0xFE, 0x02 if err else 0)
        return data + done(0xFD, 0x02 if err else 0)

    def rpc(self, body):
        try:
            name, params = parse_rpc(body)
        except SqlError as e:
            return error_token(e.number, str(e)) + done(0xFE, 0x02)
        parts = name_chain(tree(tokenize(name)), 0)[0] or [name]
        if parts[-1].lower() == 'sp_executesql':
            vars = dict((n.lstrip('@').lower(), v) for n, v, f, ti in params[2:] if n)
            outs = [(k, n, ti) for k, (n, v, f, ti) in enumerate(params) if f & 1 and n]
            return self.respond(lambda out: self.sess.run_batch(params[0][1] or '', out, vars), True,
                                lambda: b''.join(retval_token(k, n, ti, vars.get(n.lstrip('@').lower())) for k, n, ti in outs))
        args = [(n, v) for n, v, f, ti in params]
        return self.respond(lambda out: self.sess.call(parts, args, out), True)

    def tm(self, body):
        p = u32(body, 0)
        req = u16(body, p)
        s = self.sess
        events = []
        try:
            if req == 5 and not s.conn.in_transaction:
                s.begin(events)
            elif req == 7 and s.conn.in_transaction:
                s.commit(events)
            elif req == 8 and s.conn.in_transaction:
                s.rollback(events)
        except sqlite3.Error as e:
            events.append(('error', 50000, str(e)))
        data, err = encode_events(events, False)
        return data + done(0xFD, 0x02 if err else 0)


def main():
    global DATA_DIR
    ap = argparse.ArgumentParser(description='SQL Server stand-in (TDS on loopback, SQLite store)')
    ap.add_argument('--port', type=int, default=14330)
    ap.add_argument('--host', default='127.0.0.1')
    ap.add_argument('--data', required=True, help='folder of the store: one <catalog>.sqlite per database')
    ap.add_argument('--seed', help='T-SQL script run before the port is opened')
    ap.add_argument('--ready-file', help='written once the server listens')
    a = ap.parse_args()
    DATA_DIR = a.data
    os.makedirs(DATA_DIR, exist_ok=True)
    if a.seed:
        s = Session()
        s.open('master')
        events = []
        with open(a.seed, encoding='utf-8-sig') as f:
            s.run_batch(f.read(), events)
        s.close()
    srv = socket.socket()
    srv.setsockopt(socket.SOL_SOCKET, socket.SO_REUSEADDR, 1)
    srv.bind((a.host, a.port))
    srv.listen(16)
    print('SQL Server stand-in listening on %s,%d (data %s)' % (a.host, a.port, DATA_DIR), flush=True)
    if a.ready_file:
        with open(a.ready_file, 'w') as f:
            f.write('%s,%d\n' % (a.host, a.port))
    while True:
        c, addr = srv.accept()
        c.setsockopt(socket.IPPROTO_TCP, socket.TCP_NODELAY, 1)
        Client(c).start()


if __name__ == '__main__':
    main()
