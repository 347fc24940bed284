#!/bin/sh
# Stand-in for the tracker-services installer: there are no services to install here. It records
# its results in the folder it is given: the removal of an older install, then the install (the
# program's install check wants both markers).
dir="${1:-$(dirname "$0")}"
echo "UNINSTALLATION_SUCCESSFUL" > "$dir/uninstallation_state.txt"
echo "INSTALLATION_SUCCESSFUL" > "$dir/installation_state.txt"
echo "tracker services installed (stand-in)"
