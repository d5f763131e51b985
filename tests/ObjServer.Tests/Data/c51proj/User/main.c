void util(void);
void main(void) { util(); }
