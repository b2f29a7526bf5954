#!/bin/sh
# stand-in game build
sleep 1
