#!/bin/sh
# Starts or stops the stand-in drive (Program.cs here) on a socat pseudo-terminal pair.
#   drive.sh start <dir> [address]   <dir>/port: the program's side (open it as the SerialPort name),
#                                    <dir>/drive: the stand-in's side. Pids go to <dir>/*.pid,
#                                    output to <dir>/*.log.
#   drive.sh stop <dir>              ends the stand-in and socat.
# Needs mono and socat; builds the pty shim (../ptyshim) and Drive.exe when missing.
set -e
here=$(cd "$(dirname "$0")" && pwd)
shim="$here/../ptyshim/libptyshim.so"
dir=$2
[ -n "$dir" ] || { echo "usage: $0 start|stop <dir> [address]" >&2; exit 2; }

wait_for() { # file, what
    i=0
    while [ ! -e "$1" ]; do
        i=$((i + 1))
        [ $i -le 200 ] || { echo "$2 did not start (see $dir/*.log)" >&2; exit 1; }
        sleep 0.05
    done
}

case "$1" in
start)
    mkdir -p "$dir"
    dir=$(cd "$dir" && pwd)
    "$here/../ptyshim/build"
    exe=$(ls -t "$here"/bin/*/net48/Drive.exe 2>/dev/null | head -n 1)
    if [ -z "$exe" ]; then
        dotnet build "$here/Drive.csproj" -nologo -v q >"$dir/build.log" 2>&1
        exe=$(ls -t "$here"/bin/*/net48/Drive.exe | head -n 1)
    fi
    rm -f "$dir/ready" "$dir/command" "$dir/reply"
    socat pty,raw,echo=0,link="$dir/drive" pty,raw,echo=0,link="$dir/port" \
        </dev/null >"$dir/socat.log" 2>&1 &
    echo $! >"$dir/socat.pid"
    wait_for "$dir/drive" socat
    wait_for "$dir/port" socat
    LD_PRELOAD="$shim" mono "$exe" "$dir/drive" "${3:-1}" "$dir" </dev/null >"$dir/drive.log" 2>&1 &
    echo $! >"$dir/drive.pid"
    wait_for "$dir/ready" "the stand-in drive"
    ;;
stop)
    for p in drive socat; do
        if [ -f "$dir/$p.pid" ]; then
            kill "$(cat "$dir/$p.pid")" 2>/dev/null || true
            rm -f "$dir/$p.pid"
        fi
    done
    ;;
*)
    echo "usage: $0 start|stop <dir> [address]" >&2
    exit 2
    ;;
esac
