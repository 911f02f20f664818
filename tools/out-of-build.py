#!/usr/bin/env python3
"""Keeps a part's list of files that do not compile yet (the "not compiling yet" group of its
OutOfBuild.props) in step with the code.

  tools/out-of-build.py PART_DIR            build; put each file with an error on the list; repeat
  tools/out-of-build.py PART_DIR --retry    empty the list first, then do the same

It stops when the part builds, or when an error lies outside the part (a project it references).
"""
import os, re, subprocess, sys

part = sys.argv[1].rstrip('/')
retry = '--retry' in sys.argv
props = os.path.join(part, 'OutOfBuild.props')
proj = os.path.join(part, os.path.basename(os.path.abspath(part)) + '.csproj')
GROUP = re.compile(r'(<ItemGroup Label="not compiling yet">\n)(.*?)(  </ItemGroup>)', re.S)
ERR = re.compile(r'^(.*?\.cs)\(\d+,\d+\): error (CS\d+): (.*)$', re.M)
CLASH = re.compile(r"'(\w+)' already (?:defines a member called|contains a definition for) '(\w+)'")

def listed():
    return re.findall(r'<Compile Remove="([^"]+)" />', GROUP.search(open(props).read()).group(2))

def write(files):
    s = open(props).read()
    body = ''.join('    <Compile Remove="%s" />\n' % f for f in sorted(set(files)))
    open(props, 'w').write(GROUP.sub(lambda m: m.group(1) + body + m.group(3), s, count=1))

old = listed()
if retry:
    write([])
root = os.path.abspath(part)
for round in range(1, 60):
    r = subprocess.run(['dotnet', 'build', proj, '-nologo', '-v:q', '-clp:NoSummary', '-p:BuildProjectReferences=true'],
                       capture_output=True, text=True)
    out = r.stdout + r.stderr
    errs = ERR.findall(out)
    if r.returncode == 0:
        print('builds; not compiling yet: %d files' % len(listed()))
        break
    if not errs:
        print(out[-3000:]); sys.exit(1)
    mine = set(); foreign = set()
    for path, code, msg in errs:
        ap = os.path.abspath(path)
        (mine if ap.startswith(root + os.sep) else foreign).add(ap)
    if foreign:
        print('errors outside %s:' % part); print('\n'.join(sorted(foreign)[:20])); sys.exit(1)
    new = set()
    for path, code, msg in errs:
        f, m = os.path.relpath(os.path.abspath(path), root), CLASH.search(msg)
        # a built file clashing with a member of a file put back: that file (it repeats the member) goes back
        back = [o for o in old if all(re.search(r'\b%s\b' % n, open(os.path.join(root, o), errors='replace').read())
                                      for n in m.groups())] if retry and m and f not in old else []
        new.update(back or [f])
    print('round %d: %d more files' % (round, len(new)), flush=True)
    write(listed() + sorted(new))
