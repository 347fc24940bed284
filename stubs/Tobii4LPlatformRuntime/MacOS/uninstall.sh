#!/bin/sh
# Stand-in for the tracker-services uninstaller: records the uninstall's result in the folder it is
# given (the program reads this marker).
dir="${1:-$(dirname "$0")}"
echo "UNINSTALLATION_SUCCESSFUL" > "$dir/uninstallation_state.txt"
echo "tracker services uninstalled (stand-in)"
