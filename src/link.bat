@echo off
rem 旧版工程链接（CompileFuncOld 调用，需要 Windows）
rem %1 切换到工程 Project 目录的命令  %2 输出名称  %3 编译器目录  %4 CLASSES(...)  %5 obj 列表
rem %6 SEGMENTS(...)  %7 BANKAREA(...)  %8 H386  MERGE32K（不用时为 null）  %9 头文件路径文件
%~1
set SEG=%~6
set BANK=%~7
set MERGE=%~8
if "%SEG%"=="null" set SEG=
if "%BANK%"=="null" set BANK=
if "%MERGE%"=="null" set MERGE=
"%~3\LX51.exe" %~5 TO "..\Output\%~2" %BANK% %~4 %SEG% PRINT("..\Output\%~2.map") > "..\Output\%~2.txt"
"%~3\Ohx51.exe" "..\Output\%~2" HEXFILE("..\Output\%~2.hex") %MERGE%
