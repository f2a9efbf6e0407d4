#!/bin/sh
# Stand-in for HotelTV's EPG converter: records its run by appending the folder that it was given to epgConvertor.log beside it.
echo "$1" >> "$(dirname "$0")/epgConvertor.log"
