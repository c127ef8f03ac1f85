@echo off
rem Stand-in for the installer's routing script, run after the phone hotspot is opened: the
rem routes to the phone's network are set by setGW8.exe (SetGW.bat), which is not shipped here.
