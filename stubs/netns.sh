#!/usr/bin/env bash
# Runs a command inside the project's own network namespace, so that the discovery broadcasts of
# the program, and everything the device stand-in answers, stay on this machine.
# Inside: lo, and a veth pair with both ends in the namespace: veth0 10.77.0.1/24 is the program's
# adapter; veth1 10.77.0.2/24 is the device stand-in's end, with multicast off so that the program
# does not count it as an adapter of its own (each device would be listed twice).
# Usage: bash stubs/netns.sh COMMAND [ARGS...]   (needs root and iproute2)
set -euo pipefail
ns="pelrolia-$$"
cleanup() {
  # Stand-ins left behind by a test run that died go with the namespace.
  ip netns pids "$ns" 2>/dev/null | xargs -r kill 2>/dev/null || true
  ip netns del "$ns" 2>/dev/null || true
}
trap cleanup EXIT
ip netns add "$ns"
ip -n "$ns" link set lo up
ip -n "$ns" link add veth0 type veth peer name veth1
ip -n "$ns" addr add 10.77.0.1/24 dev veth0
ip -n "$ns" addr add 10.77.0.2/24 dev veth1
ip -n "$ns" link set veth1 multicast off
ip -n "$ns" link set veth0 up
ip -n "$ns" link set veth1 up
export PELROLIA_DEVICE_IFACE=veth1
ip netns exec "$ns" "$@"
