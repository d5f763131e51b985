@echo off
rem 旧版工程编译（CompileFuncOld 调用，需要 Windows）
rem %1 切换到工程 Project 目录的命令  %2 OBJECT(...)/SRC(...)/.SRC 文件  %3 源文件  %4 文件名  %5 编译器目录（以 \ 结尾）
rem %6 INTVECTOR/DEFINE  %7 内存模式  %8 头文件路径文件  %9 C51/A51/SRC
%~1
set /p INCPATH=<%8
if "%~9"=="C51" "%~5C51.exe" %3 %~2 %~6 %~7 INCDIR(%INCPATH%) PRINT(..\List\%4.lst)
if "%~9"=="A51" "%~5A51.exe" %3 %~2 SET(%~7) PRINT(..\List\%4.lst)
if "%~9"=="SRC" "%~5A51.exe" %2 PRINT(..\List\%4.lst) OBJECT(..\Output\%4.obj)
