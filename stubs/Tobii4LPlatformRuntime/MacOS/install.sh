#!/bin/sh
# Stand-in for the tracker-services installer: there are no services to install here. Like the real
# installer it removes an older install first, then installs, and records both steps' results in
# the folder it is given (the program reads these markers).
dir="${1:-$(dirname "$0")}"
echo "UNINSTALLATION_SUCCESSFUL" > "$dir/uninstallation_state.txt"
echo "INSTALLATION_SUCCESSFUL" > "$dir/installation_state.txt"
echo "tracker services installed (stand-in)"
