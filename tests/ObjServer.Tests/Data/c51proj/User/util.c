void util(void) {}
#warning unused helper
